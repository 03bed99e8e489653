/*
 * Runs the follow screen. It reads one batch of accounts, either the followers of the account
 * named in SearchText or the owners of the posts under a #hashtag, and follows them one at a time
 * with a pause after each. FollowLoad and Description show progress to the page. The cancel
 * command only clears IsBusy, and the loop reads IsBusy before each account, so a cancel takes
 * effect after the follow in progress. When ads are on, each run requests an interstitial and
 * shows it as soon as it loads.
 */
using InstaSharper.Classes;
using InstaSharper.Classes.Models;
using OrganicFollowers.Pages;
using OrganicFollowers.Plugins;
using OrganicFollowers.Plugins.MultiLanguage.Localize;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace OrganicFollowers.PageModels
{
    public class FollowPageModel : BasePageModel
    {
        readonly INavigation Navigation;

        private string _searchText;
        public string SearchText
        {
            get => _searchText;
            set
            {
                // ChangeCanExecute runs only on a real change, so the button's enabled state
                // follows whether SearchText is blank.
                if (SetPropertyValue(ref _searchText, value))
                {
                    ((Command)LoadMoreCommand).ChangeCanExecute();
                }
            }
        }

        private string _followLoad;
        public string FollowLoad
        {
            get => _followLoad;
            set => SetPropertyValue(ref _followLoad, value);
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

        ICommand _cancelFollowCommand;
        public ICommand CancelFollowCommand => _cancelFollowCommand ?? (_cancelFollowCommand = new Command(CancelFollowAction));

        public FollowPageModel(INavigation _navigation)
        {
            Navigation = _navigation;
            PageTitle = "Follow";
        }

        private bool CanLoadMoreAction()
        {
            // This check runs each time the command's enabled state is queried, so a lost session
            // swaps to the login page as a side effect of that query.
            if (!App.InstaApi.IsUserAuthenticated)
                Application.Current.MainPage = new LoginPage();

            return !string.IsNullOrWhiteSpace(SearchText);
        }

        private void CancelFollowAction()
        {
            IsBusy = false;
            IsShowCancel = false;
        }

        /// <summary>
        /// Follows the followers of the account named in SearchText, or, for a #hashtag, the owners
        /// of the hashtag's posts.
        /// </summary>
        private async void LoadMoreAction()
        {
            IsBusy = true;
            IsShowCancel = true;

            if (AppSettings.IsShowAds)
            {
                MarcTron.Plugin.CrossMTAdmob.Current.LoadInterstitial(AppConstants.InterstitialAdId);
                // The handler is removed before it is added, so repeated runs keep a single
                // subscription; without the removal each run would add another handler and one
                // load would show the ad several times.
                MarcTron.Plugin.CrossMTAdmob.Current.OnInterstitialLoaded -= Current_OnInterstitialLoaded;
                MarcTron.Plugin.CrossMTAdmob.Current.OnInterstitialLoaded += Current_OnInterstitialLoaded;
            }

            FollowLoad = "0/0";

            Description = AppResources.PleaseWait;
            try
            {
                List<InstaUserShort> users = null;
                string message;
                // "#travel" asks for the tag "travel"; any other text is taken as a user name.
                // SearchText is non-blank here when the command honours CanLoadMoreAction.
                if (SearchText.StartsWith("#"))
                {
                    var tagFeed = await App.InstaApi.GetTagFeedAsync(SearchText.Substring(1), PaginationParameters.MaxPagesToLoad(1));
                    message = tagFeed.Info.Message;
                    // Each owner appears once, because grouping by Pk keeps the first post's user:
                    // posts by A, B, A give the users A, B.
                    if (tagFeed.Succeeded)
                        users = tagFeed.Value.Medias.Select(media => media.User).GroupBy(user => user.Pk).Select(group => group.First()).ToList();
                }
                else
                {
                    var userFollowers = await App.InstaApi.GetUserFollowersAsync(SearchText, PaginationParameters.MaxPagesToLoad(1));
                    message = userFollowers.Info.Message;
                    if (userFollowers.Succeeded)
                        users = userFollowers.Value;
                }

                // A null list means the request failed, so its message is shown. A successful
                // empty list skips both the alert and the loop, and leaves "0/0".
                if (users == null)
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.Warning, message, AppResources.Ok);
                }
                else
                {
                    FollowLoad = $"0/{users.Count}";
                    // Counting from 1 makes the first finished follow show "1/N".
                    var count = 1;
                    foreach (var item in users)
                    {
                        if (!IsBusy) break;

                        Description = AppResources.Followed;

                        // ContinueWith starts the delay whatever the follow's outcome, faulted or
                        // not, and Unwrap awaits that delay. Each account therefore costs
                        // FollowDelay milliseconds (default 1000), and the follow's result is
                        // never read.
                        await App.InstaApi.FollowUserAsync(item.Pk).ContinueWith(t => Task.Delay(AppSettings.FollowDelay)).Unwrap();

                        FollowLoad = $"{count}/{users.Count}";
                        count++;
                    }
                }
            }
            catch (Exception)
            {
            }

            // Both flags are reset whether the loop ended, was cancelled or threw, which hides the
            // overlay and the cancel button.
            IsBusy = false;
            IsShowCancel = false;
        }

        private void Current_OnInterstitialLoaded(object sender, EventArgs e)
        {
            MarcTron.Plugin.CrossMTAdmob.Current.ShowInterstitial();
        }
    }
}
