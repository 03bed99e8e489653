/*
 * One white-listed account, known only by its user name.
 */
namespace OrganicFollowers.Pages.SubPages
{
    public class WhiteListModel
    {
        public string UserName { get; set; }
    }
}
