/*
 * View model for the signed-in user's profile screen, with in-app purchases for a donation and for
 * ad removal, plus logout. Construction starts a refresh that loads the user's info by the stored
 * user name and copies its counts into bindable properties. It also saves the user's Pk to
 * AppSettings, and the ad-removal purchase record and lookup are keyed on that Pk. Any failure in
 * the refresh, and any unauthenticated check, replaces the main page with the login page.
 */
using InstaSharper.Classes;
using InstaSharper.Classes.Models;
using OrganicFollowers.Pages;
using OrganicFollowers.Plugins;
using OrganicFollowers.Plugins.Database.Operations;
using OrganicFollowers.Plugins.MultiLanguage.Localize;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace OrganicFollowers.PageModels
{
    public class ProfilePageModel : BasePageModel
    {
        readonly INavigation Navigation;

        IResult<InstaUserInfo> _userInfo;
        public IResult<InstaUserInfo> UserInfo
        {
            get => _userInfo;
            set => SetPropertyValue(ref _userInfo, value);
        }

        private List<ImageList> _images;
        public List<ImageList> Images
        {
            get => _images;
            set
            {
                // Each profile setter re-raises CanExecute for RefreshCommand, and that re-runs
                // CanRefreshAction's authentication check whenever a value actually changes.
                if (SetPropertyValue(ref _images, value))
                {
                    ((Command)RefreshCommand).ChangeCanExecute();
                }
            }
        }

        private string _username;
        public string Username
        {
            get => _username;
            set
            {
                if (SetPropertyValue(ref _username, value))
                {
                    ((Command)RefreshCommand).ChangeCanExecute();
                }
            }
        }

        private string _profilePicUrl;
        public string ProfilePicUrl
        {
            get { return _profilePicUrl; }
            set
            {
                if (SetPropertyValue(ref _profilePicUrl, value))
                {
                    ((Command)RefreshCommand).ChangeCanExecute();
                }
            }
        }

        private long _mediaCount;
        public long MediaCount
        {
            get => _mediaCount;
            set
            {
                if (SetPropertyValue(ref _mediaCount, value))
                {
                    ((Command)RefreshCommand).ChangeCanExecute();
                }
            }
        }

        private long _followerCount;
        public long FollowerCount
        {
            get => _followerCount;
            set
            {
                if (SetPropertyValue(ref _followerCount, value))
                {
                    ((Command)RefreshCommand).ChangeCanExecute();
                }
            }
        }

        private long _followingCount;
        public long FollowingCount
        {
            get => _followingCount;
            set
            {
                if (SetPropertyValue(ref _followingCount, value))
                {
                    ((Command)RefreshCommand).ChangeCanExecute();
                }
            }
        }

        private bool _isShowCancel;
        public bool IsShowCancel
        {
            get { return _isShowCancel; }
            set { SetPropertyValue(ref _isShowCancel, value); }
        }

        ICommand _refreshCommand;
        public ICommand RefreshCommand => _refreshCommand ?? (_refreshCommand = new Command(RefreshAction, CanRefreshAction));

        ICommand _donateCommand;
        public ICommand DonateCommand => _donateCommand ?? (_donateCommand = new Command(DonateAction));

        ICommand _closeAdsCommand;
        public ICommand CloseAdsCommand => _closeAdsCommand ?? (_closeAdsCommand = new Command(CloseAdsAction, CanCloseAdsAction));

        ICommand _logoutCommand;
        public ICommand LogoutCommand => _logoutCommand ?? (_logoutCommand = new Command(LogoutAction));

        public ProfilePageModel(INavigation _navigation)
        {
            // This runs before Navigation is assigned. RefreshAction is async void, so the
            // constructor continues as soon as the first await yields.
            RefreshCommand.Execute(null);

            Navigation = _navigation;
            PageTitle = "Profile";
        }

        private bool CanRefreshAction()
        {
            // The check has a side effect: if the user isn't authenticated, it swaps the app to
            // the login page. It still returns true, so the command is never disabled.
            if (!App.InstaApi.IsUserAuthenticated)
                Application.Current.MainPage = new LoginPage();

            return true;
        }

        private async void RefreshAction()
        {
            try
            {

                IsBusy = true;
                IsShowCancel = true;

                // If the lookup fails, UserInfo.Value can be null, and the property reads below
                // then throw into the catch, which sends the user to login.
                UserInfo = await App.InstaApi.GetUserInfoByUsernameAsync(AppSettings.UserName);

                Username = UserInfo.Value.Username;
                ProfilePicUrl = UserInfo.Value.ProfilePicUrl;
                MediaCount = UserInfo.Value.MediaCount;
                FollowerCount = UserInfo.Value.FollowerCount;
                FollowingCount = UserInfo.Value.FollowingCount;
                // The Pk is kept as a string because GetItem and the ad-removal record read it
                // back from AppSettings.
                AppSettings.Pk = UserInfo.Value.Pk.ToString();

                IsBusy = false;
                IsShowCancel = false;
            }
            catch (Exception)
            {
                // On this path IsBusy and IsShowCancel are left as they were set above.
                Application.Current.MainPage = new LoginPage();
            }
        }

        private async void DonateAction()
        {
            IsBusy = true;

            try
            {
                var productId = "donate5";
                // Connect, purchase, then disconnect in finally, so the billing connection is
                // closed even if the purchase throws. Exceptions are swallowed, and IsBusy is
                // reset after the try either way.
                bool connected = await CrossInAppBilling.Current.ConnectAsync();
                if (connected)
                {
                    var payload = "donate5";
                    var purchase = await CrossInAppBilling.Current.PurchaseAsync(productId, ItemType.InAppPurchase, payload);

                    //Possibility that a null came through.
                    if (purchase != null)
                    {
                        var id = purchase.Id;
                        var token = purchase.PurchaseToken;
                        var state = purchase.State;
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }

            IsBusy = false;
        }

        private bool CanCloseAdsAction()
        {
            var item = false;
            // CanExecute must return synchronously, so the lookup runs on a pool thread and this
            // blocks until it finishes. It is true only when no "ads" record is found for the
            // current Pk, and a lookup error also counts as not found because GetItem returns
            // null.
            Task.Run(async () =>
            {
                item = await GetItem("ads") == null;
            }).Wait();
            return item;
        }

        private async void CloseAdsAction()
        {
            IsBusy = true;

            try
            {
                var productId = "ads";
                bool connected = await CrossInAppBilling.Current.ConnectAsync();
                if (connected)
                {
                    // Each attempt gets a fresh GUID payload.
                    var payload = Guid.NewGuid().ToString();
                    var purchase = await CrossInAppBilling.Current.PurchaseAsync(productId, ItemType.InAppPurchase, payload);

                    //Possibility that a null came through.
                    if (purchase != null)
                    {
                        var id = purchase.Id;
                        var token = purchase.PurchaseToken;
                        var state = purchase.State;

                        //purchased!
                        await CrossInAppBilling.Current.ConsumePurchaseAsync(productId, token);

                        // The product is consumed first, and then a purchase record is written
                        // synchronously with the ids, token, state, user name and full name. Once
                        // that record exists, CanCloseAdsAction returns false for this Pk.
                        Common entity = new Common();
                        Task.Run(async () =>
                        {
                            await entity.Put(new Common()
                            {
                                ProductId = productId,
                                Pk = AppSettings.Pk.ToString(),
                                PurchaseId = id,
                                PurchaseToken = token,
                                PurchaseState = (int)state,
                                UserName = AppSettings.UserName,
                                FullName = UserInfo.Value.FullName,
                            });
                        }).Wait();
                        // The alert appears only after the record write has finished. An exception
                        // from the write skips the alert, is swallowed by the catch, and the
                        // billing connection is still closed.
                        await Application.Current.MainPage.DisplayAlert(AppResources.Success, AppResources.PurchaseSuccessful, AppResources.Ok);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }

            IsBusy = false;
        }

        private async void LogoutAction()
        {
            // Nothing happens unless the user confirms.
            var result = await Application.Current.MainPage.DisplayAlert(AppResources.Exit, AppResources.DoYouWantToLogOut, AppResources.Yes, AppResources.No);
            if (!result) return;

            IsBusy = true;

            await App.InstaApi.LogoutAsync();

            // Local settings are cleared after the API logout, so the login page starts without a
            // stored user.
            AppSettings.ClearAllData();

            Application.Current.MainPage = new LoginPage();

            IsBusy = false;
        }

        private async Task<Common> GetItem(string productId)
        {
            try
            {
                // Builds a Common with only ProductId set and calls its GetItem with the stored Pk
                // as the key.
                return await new Common
                {
                    ProductId = productId,
                }.GetItem(AppSettings.Pk.ToString());
            }
            catch (Exception)
            {
                // Any failure is reported as "no item", which callers cannot tell apart from a
                // real absence.
                return null;
            }
        }
    }

    public class ImageList
    {
        public string Url { get; set; }
    }
}
