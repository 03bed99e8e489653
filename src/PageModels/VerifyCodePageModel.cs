/*
 * View model for entering a verification code after login needs extra confirmation.
 * App.IsTwoFactorRequired decides whether the code goes to the two-factor login or to the
 * challenge verification. On success the API's state stream is read in full, stored in AppSettings
 * as Base64 and the app moves to the main page. On failure the returned message is shown in an
 * alert.
 */
using InstaSharper.Classes;
using InstaSharper.Classes.ResponseWrappers;
using OrganicFollowers.Pages;
using OrganicFollowers.Plugins;
using OrganicFollowers.Plugins.MultiLanguage.Localize;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using Xamarin.Forms;

namespace OrganicFollowers.PageModels
{
    public class VerifyCodePageModel : BasePageModel
    {
        readonly INavigation Navigation;

        private string _verifyCode;
        public string VerifyCode
        {
            get { return _verifyCode; }
            set
            {
                // Re-raising CanExecute here keeps the login button in step with whether a code
                // has been typed.
                if (SetPropertyValue(ref _verifyCode, value))
                {
                    ((Command)LoginCommand).ChangeCanExecute();
                }
            }
        }

        private bool _isShowCancel;
        public bool IsShowCancel
        {
            get { return _isShowCancel; }
            set { SetPropertyValue(ref _isShowCancel, value); }
        }

        ICommand _loginCommand;
        public ICommand LoginCommand => _loginCommand ?? (_loginCommand = new Command(LoginAction, CanLoginAction));

        ICommand _cancelLoginCommand;
        public ICommand CancelLoginCommand => _cancelLoginCommand ?? (_cancelLoginCommand = new Command(CancelLoginAction));

        ICommand _forgotPasswordCommand;
        public ICommand ForgotPasswordCommand => _forgotPasswordCommand ?? (_forgotPasswordCommand = new Command(ForgotPasswordAction));

        ICommand _newAccountCommand;
        public ICommand NewAccountCommand => _newAccountCommand ?? (_newAccountCommand = new Command(NewAccountAction));

        public VerifyCodePageModel(INavigation _navigation)
        {
            Navigation = _navigation;
            PageTitle = "VerifyCodePage";
        }

        private bool CanLoginAction()
        {
            // A null, empty or whitespace-only code disables the login command.
            if (string.IsNullOrWhiteSpace(VerifyCode))
                return false;
            else
                return true;
        }

        private async void LoginAction()
        {
            IsBusy = true;

            try
            {
                if (App.IsTwoFactorRequired)
                {
                    var result = await App.InstaApi.TwoFactorLoginAsync(VerifyCode);
                    // Only the Success result counts as signed in; every other two-factor result
                    // shows the API's message.
                    if (result.Value != InstaLoginTwoFactorResult.Success)
                    {
                        await Application.Current.MainPage.DisplayAlert(AppResources.Warning, result.Info.Message, AppResources.Ok);
                    }
                    else
                    {
                        // Persisting the state as Base64 lets the session be restored later
                        // without logging in again. If ReadToEnd returns null, ToBase64String
                        // throws, and the catch below shows that error.
                        AppSettings.InstaApiStream = Convert.ToBase64String(ReadToEnd(App.InstaApi.GetStateDataAsStream()));

                        Application.Current.MainPage = new MainPage();
                    }
                }
                else
                {
                    // The challenge path succeeds on result.Succeeded rather than on a specific
                    // result value.
                    IResult<InstaResetChallenge> result = await App.InstaApi.SendVerifyCode(VerifyCode);
                    if (!result.Succeeded)
                    {
                        await Application.Current.MainPage.DisplayAlert(AppResources.Warning, result.Info.Message, AppResources.Ok);
                    }
                    else
                    {
                        AppSettings.InstaApiStream = Convert.ToBase64String(ReadToEnd(App.InstaApi.GetStateDataAsStream()));

                        Application.Current.MainPage = new MainPage();
                    }
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Warning, ex.Message, AppResources.Ok);
            }

            IsBusy = false;
        }

        private void CancelLoginAction()
        {
            // This only resets the flags. LoginAction doesn't check them, so a request already
            // sent still completes and can still navigate.
            IsBusy = false;
            IsShowCancel = false;
        }

        private void ForgotPasswordAction()
        {

        }

        private void NewAccountAction()
        {

        }

        /// <summary>
        /// Copies a stream's entire content into a byte array and leaves the stream's position as
        /// it was.
        /// </summary>
        public static byte[] ReadToEnd(Stream stream)
        {
            long originalPosition = 0;
            if (stream.CanSeek)
            {
                originalPosition = stream.Position;
                // A seekable stream is rewound so the copy starts from its beginning; a
                // non-seekable one is copied from its current position.
                stream.Position = 0;
            }

            try
            {
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return memory.ToArray();
                }
            }
            catch (Exception)
            {
                // A copy failure is turned into a null result rather than an exception.
                return null;
            }
            finally
            {
                // The finally restores the original position whether the copy succeeded or failed.
                if (stream.CanSeek)
                    stream.Position = originalPosition;
            }
        }
    }
}
