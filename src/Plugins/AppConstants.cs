/*
 * Fixed identifiers the app passes to the ad plug-in.
 */
namespace OrganicFollowers.Plugins
{
    public static class AppConstants
    {
        public const string InterstitialAdId = "ca-app-pub-0000000000000000/0000000004";
    }
}
