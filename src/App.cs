/*
 * The application: restores a saved Instagram session at start, and opens the tabs when that
 * session is signed in, else the login page.
 */
using System;
using System.IO;
using InstaSharper.API;
using InstaSharper.API.Builder;
using InstaSharper.Classes;
using OrganicFollowers.Pages;
using OrganicFollowers.Plugins;
using Xamarin.Forms;

namespace OrganicFollowers
{
    public class App : Application
    {
        public static IInstaApi InstaApi { get; set; }

        public static bool IsTwoFactorRequired { get; set; }

        public App()
        {
            if (!string.IsNullOrEmpty(AppSettings.InstaApiStream))
            {
                InstaApi = InstaApiBuilder.CreateBuilder().SetUser(new UserSessionData { UserName = AppSettings.UserName }).Build();
                InstaApi.LoadStateDataFromStream(new MemoryStream(Convert.FromBase64String(AppSettings.InstaApiStream)));
            }

            MainPage = !string.IsNullOrEmpty(AppSettings.InstaApiStream) && InstaApi.IsUserAuthenticated ? (Page)new MainPage() : new LoginPage();
        }
    }
}
