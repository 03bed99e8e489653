/*
 * Runs the like screen, following the same pattern as the follow screen. It reads one batch of
 * posts under the hashtag in SearchText and likes them one at a time, pausing LikeDelay
 * milliseconds after each. LikeLoad shows the count of posts done out of the total. Cancelling
 * clears IsBusy, and the loop checks that flag before each post. When ads are on, each run
 * requests an interstitial and shows it once it loads.
 */
using InstaSharper.Classes;
using OrganicFollowers.Pages;
using OrganicFollowers.Plugins;
using OrganicFollowers.Plugins.MultiLanguage.Localize;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace OrganicFollowers.PageModels
{
    public class LikePageModel : BasePageModel
    {
        readonly INavigation Navigation;

        private string _searchText;
        public string SearchText
        {
            get => _searchText;
            set
            {
                // The enabled state is re-evaluated only when the text actually changes.
                if (SetPropertyValue(ref _searchText, value))
                {
                    ((Command)LoadMoreCommand).ChangeCanExecute();
                }
            }
        }

        private string _likeLoad;
        public string LikeLoad
        {
            get => _likeLoad;
            set => SetPropertyValue(ref _likeLoad, value);
        }

        private string _description;
        public string Description
        {
            get => _description;
            set => SetPropertyValue(ref _description, value);
        }

        private bool _isShowCancel;
        public bool IsShowCancel
        {
            get { return _isShowCancel; }
            set { SetPropertyValue(ref _isShowCancel, value); }
        }

        ICommand _loadMoreCommand;
        public ICommand LoadMoreCommand => _loadMoreCommand ?? (_loadMoreCommand = new Command(LoadMoreAction, CanLoadMoreAction));

        ICommand _cancelLikeCommand;
        public ICommand CancelLikeCommand => _cancelLikeCommand ?? (_cancelLikeCommand = new Command(CancelLikeAction));

        public LikePageModel(INavigation _navigation)
        {
            Navigation = _navigation;
            PageTitle = "Like";
        }

        private bool CanLoadMoreAction()
        {
            // Querying whether the command can run also moves a signed-out user to the login page.
            if (!App.InstaApi.IsUserAuthenticated)
                Application.Current.MainPage = new LoginPage();

            return !string.IsNullOrWhiteSpace(SearchText);
        }

        private void CancelLikeAction()
        {
            IsBusy = false;
            IsShowCancel = false;
        }

        /// <summary>
        /// Likes each post of the hashtag in SearchText, with or without its leading '#'.
        /// </summary>
        private async void LoadMoreAction()
        {
            IsBusy = true;
            IsShowCancel = true;

            if (AppSettings.IsShowAds)
            {
                MarcTron.Plugin.CrossMTAdmob.Current.LoadInterstitial(AppConstants.InterstitialAdId);
                // Detaching first keeps a single handler across runs, so one loaded ad is shown
                // once.
                MarcTron.Plugin.CrossMTAdmob.Current.OnInterstitialLoaded -= Current_OnInterstitialLoaded;
                MarcTron.Plugin.CrossMTAdmob.Current.OnInterstitialLoaded += Current_OnInterstitialLoaded;
            }

            LikeLoad = "0/0";

            Description = AppResources.PleaseWait;
            try
            {
                // TrimStart removes every leading '#', so "##cats" and "cats" both ask for "cats".
                // Unlike the follow page, text without '#' is still read as a tag.
                var tagFeed = await App.InstaApi.GetTagFeedAsync(SearchText.TrimStart('#'), PaginationParameters.MaxPagesToLoad(1));
                // On failure the service message is shown and LikeLoad stays "0/0". An empty feed
                // also leaves "0/0" but shows no alert.
                if (!tagFeed.Succeeded)
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.Warning, tagFeed.Info.Message, AppResources.Ok);
                }
                else
                {
                    var medias = tagFeed.Value.Medias;
                    LikeLoad = $"0/{medias.Count}";
                    var count = 1;
                    foreach (var item in medias)
                    {
                        // A cancel is seen here, before the next like starts.
                        if (!IsBusy) break;

                        Description = AppResources.Liked;

                        // The delay runs after each like whether it succeeded or failed, and the
                        // like's result is not checked.
                        await App.InstaApi.LikeMediaAsync(item.InstaIdentifier).ContinueWith(t => Task.Delay(AppSettings.LikeDelay)).Unwrap();

                        LikeLoad = $"{count}/{medias.Count}";
                        count++;
                    }
                }
            }
            catch (Exception)
            {
            }

            // Reached after completion, cancel or exception alike, so the busy overlay never stays
            // on.
            IsBusy = false;
            IsShowCancel = false;
        }

        private void Current_OnInterstitialLoaded(object sender, EventArgs e)
        {
            MarcTron.Plugin.CrossMTAdmob.Current.ShowInterstitial();
        }
    }
}
