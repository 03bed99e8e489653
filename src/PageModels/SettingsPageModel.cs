/*
 * View model for settings; adds nothing to BasePageModel.
 */
namespace OrganicFollowers.PageModels
{
    public class SettingsPageModel : BasePageModel
    {
    }
}
