/*
 * Hosts the tabs: the constructor sets the ad flag, then requests a full-screen ad that the load
 * handler shows; back presses ask before exiting.
 */
using MarcTron.Plugin;
using OrganicFollowers.Plugins;
using OrganicFollowers.Plugins.Database.Operations;
using OrganicFollowers.Plugins.MultiLanguage.Localize;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrganicFollowers.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : TabbedPage
    {
        public MainPage()
        {
            // Blocks until the flag is set, so the check below reads the new value.
            Task.Run(async () =>
            {
                 AppSettings.IsShowAds = true;
            }).Wait();

            InitializeComponent();
  
            if(AppSettings.IsShowAds)
            {
                CrossMTAdmob.Current.LoadInterstitial(AppConstants.InterstitialAdId);
                CrossMTAdmob.Current.OnInterstitialLoaded += Current_OnInterstitialLoaded;
            }
        }

        /// <summary>
        /// Returning true cancels the default back navigation; only a Yes in the dialog ends the
        /// process.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {

            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(AppResources.Exit, AppResources.DoYouWantToLogOut, AppResources.Yes, AppResources.No))
                {
                    Environment.Exit(0);
                }
            }); 
            return true;
        }


        /// <summary>
        /// Runs when the requested ad finishes loading, and shows it.
        /// </summary>
        private void Current_OnInterstitialLoaded(object sender, EventArgs e)
        {
            CrossMTAdmob.Current.ShowInterstitial();
        }
        /// <summary>
        /// Looks up the record by product id with AppSettings.Pk as a string key; any exception
        /// yields null, so callers must handle null.
        /// </summary>
        private async Task<Common> GetItem(string productId)
        {
            try
            {
                return await new Common { ProductId = productId }.GetItem(AppSettings.Pk.ToString());
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
