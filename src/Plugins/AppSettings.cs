/*
 * The app's settings, kept in Application.Current.Properties and saved on each change.
 */
using System;
using Xamarin.Forms;

namespace OrganicFollowers.Plugins
{
    public static class AppSettings
    {
        public static string UserName
        {
            get => Get(nameof(UserName), "");
            set => Set(nameof(UserName), value);
        }

        public static string Pk
        {
            get => Get(nameof(Pk), "");
            set => Set(nameof(Pk), value);
        }

        public static string WhiteList
        {
            get => Get(nameof(WhiteList), "");
            set => Set(nameof(WhiteList), value);
        }

        /// <summary>
        /// Holds the Base64 of the client's state stream. An empty string means no saved session,
        /// which App checks at start.
        /// </summary>
        public static string InstaApiStream
        {
            get => Get(nameof(InstaApiStream), "");
            set => Set(nameof(InstaApiStream), value);
        }

        // Delays between two accounts or posts, in milliseconds.
        public static int FollowDelay
        {
            get => Get(nameof(FollowDelay), 1000);
            set => Set(nameof(FollowDelay), value);
        }

        public static int LikeDelay
        {
            get => Get(nameof(LikeDelay), 1000);
            set => Set(nameof(LikeDelay), value);
        }

        public static int UnFollowDelay
        {
            get => Get(nameof(UnFollowDelay), 1000);
            set => Set(nameof(UnFollowDelay), value);
        }

        /// <summary>
        /// A missing key gives true, so ads show until this is set to false.
        /// </summary>
        public static bool IsShowAds
        {
            get => Get(nameof(IsShowAds), true);
            set => Set(nameof(IsShowAds), value);
        }

        /// <summary>
        /// Removing every key makes each getter return its default. InstaApiStream becomes empty,
        /// so the next start opens the login page. The save is started but not awaited.
        /// </summary>
        public static void ClearAllData()
        {
            Application.Current.Properties.Clear();
            Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Convert.ChangeType turns the stored object into T; a stored long 1500 read as int gives
        /// 1500. A value that cannot convert throws.
        /// </summary>
        private static T Get<T>(string key, T defaultValue) =>
            Application.Current.Properties.TryGetValue(key, out var value) ? (T)Convert.ChangeType(value, typeof(T)) : defaultValue;

        private static void Set(string key, object value)
        {
            Application.Current.Properties[key] = value;
            // The save is not awaited, so Set returns before the properties reach storage.
            Application.Current.SavePropertiesAsync();
        }
    }
}
