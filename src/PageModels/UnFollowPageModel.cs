/*
 * View model that unfollows the user's followed accounts and finds accounts that don't follow
 * back. Both actions load the full following list, report progress as "done/total" text and stop
 * early when IsBusy goes false, which CancelUnFollowAction does. Unfollowing shuffles the list,
 * skips names in the comma-separated white list, and waits UnFollowDelay milliseconds after each
 * request. The not-following-back scan checks each account's friendship status and then replaces
 * the main page with a list of the results.
 */
using InstaSharper.Classes;
using InstaSharper.Classes.Models;
using OrganicFollowers.Helper;
using OrganicFollowers.Pages;
using OrganicFollowers.Pages.SubPages;
using OrganicFollowers.Plugins;
using OrganicFollowers.Plugins.MultiLanguage.Localize;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace OrganicFollowers.PageModels
{
    public class UnFollowPageModel : BasePageModel
    {
        readonly INavigation Navigation;

        private string _searchText;
        public string SearchText
        {
            get => _searchText;
            set => SetPropertyValue(ref _searchText, value);
        }

        private ObservableCollection<InstaUserShort> _userList = new ObservableCollection<InstaUserShort>();
        public ObservableCollection<InstaUserShort> UserList
        {
            get => _userList;
            set => SetPropertyValue(ref _userList, value);
        }

        private string _unFollowLoad;
        public string UnFollowLoad
        {
            get => _unFollowLoad;
            set => SetPropertyValue(ref _unFollowLoad, value);
        }

        private int _unFollowDelay;
        public int UnFollowDelay
        {
            // The value lives in AppSettings, so it persists. The backing field is only passed to
            // SetPropertyValue and is never read by the getter.
            get => AppSettings.UnFollowDelay;
            set
            {
                AppSettings.UnFollowDelay = value;
                SetPropertyValue(ref _unFollowDelay, value);
            }
        }

        private string _description;
        public string Description
        {
            get => _description;
            set => SetPropertyValue(ref _description, value);
        }

        private bool _isToggled;
        public bool IsToggled
        {
            get { return _isToggled; }
            set { SetPropertyValue(ref _isToggled, value); }
        }

        private bool _isShowCancel;
        public bool IsShowCancel
        {
            get { return _isShowCancel; }
            set { SetPropertyValue(ref _isShowCancel, value); }
        }

        ICommand _unFollowCommand;
        public ICommand UnFollowCommand => _unFollowCommand ?? (_unFollowCommand = new Command(UnFollowAction, CanUnFollowAction));

        ICommand _cancelUnFollowCommand;
        public ICommand CancelUnFollowCommand => _cancelUnFollowCommand ?? (_cancelUnFollowCommand = new Command(CancelUnFollowAction));

        ICommand _notFollowMeCommand;
        public ICommand NotFollowMeCommand => _notFollowMeCommand ?? (_notFollowMeCommand = new Command(NotFollowMeCommandAction));

        public UnFollowPageModel(INavigation _navigation)
        {
            Navigation = _navigation;
            PageTitle = "UnFollow";
        }

        private bool CanUnFollowAction()
        {
            if (!App.InstaApi.IsUserAuthenticated)
                Application.Current.MainPage = new LoginPage();

            return true;
        }

        private void CancelUnFollowAction()
        {
            // Cancellation works only through IsBusy: both loops check it and break, and requests
            // already in flight still complete.
            IsBusy = false;
            IsShowCancel = false;
        }

        private async void UnFollowAction()
        {
            IsBusy = true;
            IsShowCancel = true;

            if (AppSettings.IsShowAds)
            {
                MarcTron.Plugin.CrossMTAdmob.Current.LoadInterstitial(AppConstants.InterstitialAdId);
                // Removing the handler before adding it keeps repeated runs from attaching it
                // twice, which would otherwise show the interstitial more than once per load.
                MarcTron.Plugin.CrossMTAdmob.Current.OnInterstitialLoaded -= Current_OnInterstitialLoaded;
                MarcTron.Plugin.CrossMTAdmob.Current.OnInterstitialLoaded += Current_OnInterstitialLoaded;
            }

            UnFollowLoad = "0/0";

            Description = AppResources.PleaseWait;
            UserList = new ObservableCollection<InstaUserShort>();
            try
            {
                var userFollowing = await App.InstaApi.GetUserFollowingAsync(AppSettings.UserName, PaginationParameters.Empty, "");
                // Passing Count as maxItems gives a full shuffle of the following list rather than
                // a subset.
                foreach (InstaUserShort item in userFollowing.Value.RandomizeCollection(userFollowing.Value.Count))
                {
                    // Matching is exact and case-sensitive against the parsed white list, and the
                    // setting is re-parsed for every account.
                    if (AppSettings.WhiteList.ToList().Contains(item.UserName)) continue;
                    UserList.Add(item);
                    UnFollowLoad = $"0/{UserList.Count}";
                }

                if (UserList.Count > 0)
                {
                    var count = 1;
                    foreach (var item in UserList)
                    {
                        // IsBusy is checked before and after each unfollow, so a cancel during the
                        // delay stops before the next request.
                        if (!IsBusy) break;

                        Description = AppResources.UnFollowed;

                        // ContinueWith starts the delay whether the unfollow succeeded, faulted or
                        // was cancelled, and Unwrap makes the await cover the delay too. With a
                        // delay of 2000 and three accounts, the loop takes at least 6 seconds plus
                        // request time.
                        await App.InstaApi.UnFollowUserAsync(item.Pk).ContinueWith(t => Task.Delay(UnFollowDelay)).Unwrap();

                        UnFollowLoad = $"{count}/{UserList.Count}";
                        count++;
                        if (!IsBusy) break;
                    }
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Warning, ex.Message, AppResources.Ok);
            }

            IsBusy = false;
            IsShowCancel = false;
        }

        private async void NotFollowMeCommandAction()
        {
            IsBusy = true;
            IsShowCancel = true;

            if (AppSettings.IsShowAds)
            {
                MarcTron.Plugin.CrossMTAdmob.Current.LoadInterstitial(AppConstants.InterstitialAdId);
                MarcTron.Plugin.CrossMTAdmob.Current.OnInterstitialLoaded -= Current_OnInterstitialLoaded;
                MarcTron.Plugin.CrossMTAdmob.Current.OnInterstitialLoaded += Current_OnInterstitialLoaded;
            }

            UnFollowLoad = "0/0";

            Description = AppResources.PleaseWait;
            List<UserListModel> users = new List<UserListModel>();

            try
            {
                var userFollowing = await App.InstaApi.GetUserFollowingAsync(AppSettings.UserName, PaginationParameters.Empty, "");
                foreach (InstaUserShort item in userFollowing.Value)
                {
                    if (!IsBusy) break;
                    var user = await App.InstaApi.GetUserAsync(item.UserName);
                    // One extra user request is made per followed account. Only accounts whose
                    // FollowedBy is false are collected, and the total shown grows with each
                    // match.
                    if (!user.Value.FriendshipStatus.FollowedBy)
                    {
                        users.Add(new UserListModel()
                        {
                            UserName = item.UserName,
                            ProfilePicUrl = item.ProfilePicture,
                        });

                        UnFollowLoad = $"0/{users.Count}";
                    }
                }

                // This navigation also runs after a cancel, showing whatever was collected so far.
                Application.Current.MainPage = new UserListPage(users);
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Warning, ex.Message, AppResources.Ok);
            }

            IsBusy = false;
            IsShowCancel = false;
        }

        private void Current_OnInterstitialLoaded(object sender, EventArgs e)
        {
            // The interstitial is shown as soon as it finishes loading.
            MarcTron.Plugin.CrossMTAdmob.Current.ShowInterstitial();
        }
    }
}
