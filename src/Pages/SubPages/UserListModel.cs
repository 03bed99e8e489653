/*
 * Mutable data holder pairing a user name with its profile picture address.
 */
namespace OrganicFollowers.Pages.SubPages
{
    public class UserListModel
    {
        public string UserName { get; set; }
        public string ProfilePicUrl { get; set; }
    }
}
