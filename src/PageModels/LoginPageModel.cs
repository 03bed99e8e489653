/*
 * Signs in with the entered credentials and routes on the result. Each attempt builds a fresh
 * client into App.InstaApi. On success, the client's state is saved as Base64 in
 * AppSettings.InstaApiStream, which App restores at the next start, and the main page opens. A
 * two-factor or challenge result opens VerifyCodePage, with App.IsTwoFactorRequired telling it
 * which kind of code is expected. Any other result shows the service message.
 */
using InstaSharper.API.Builder;
using InstaSharper.Classes;
using OrganicFollowers.Pages;
using OrganicFollowers.Plugins;
using OrganicFollowers.Plugins.MultiLanguage.Localize;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace OrganicFollowers.PageModels
{
    public class LoginPageModel : BasePageModel
    {
        readonly INavigation Navigation;

        private string _userName;
        public string UserName
        {
            get { return _userName; }
            set
            {
                // Either field changing re-evaluates the command, which stays disabled until both
                // are non-blank.
                if (SetPropertyValue(ref _userName, value))
                {
                    ((Command)LoginCommand).ChangeCanExecute();
                }
            }
        }

        private string _password;
        public string Password
        {
            get { return _password; }
            set
            {
                if (SetPropertyValue(ref _password, value))
                {
                    ((Command)LoginCommand).ChangeCanExecute();
                }
            }
        }

        ICommand _loginCommand;
        public ICommand LoginCommand => _loginCommand ?? (_loginCommand = new Command(LoginAction, CanLoginAction));

        public LoginPageModel(INavigation _navigation)
        {
            Navigation = _navigation;
            PageTitle = "LoginPage";
        }

        private bool CanLoginAction()
        {
            return !string.IsNullOrWhiteSpace(UserName) && !string.IsNullOrWhiteSpace(Password);
        }

        private async void LoginAction()
        {
            IsBusy = true;

            try
            {
                // The user name is stored before the sign-in, even if it then fails; App uses it
                // to rebuild the client at start.
                AppSettings.UserName = UserName;
                // A new client per attempt drops any state left by an earlier try.
                App.InstaApi = InstaApiBuilder.CreateBuilder().SetUser(new UserSessionData { UserName = UserName, Password = Password }).Build();

                var result = await App.InstaApi.LoginAsync();
                // The switch reads result.Value, not Succeeded, so a two-factor or challenge value
                // routes to the code page whatever Succeeded says.
                switch (result.Value)
                {
                    case InstaLoginResult.Success:
                        // Saving the state here is what lets the next launch skip the login page.
                        AppSettings.InstaApiStream = Convert.ToBase64String(VerifyCodePageModel.ReadToEnd(App.InstaApi.GetStateDataAsStream()));
                        Application.Current.MainPage = new MainPage();
                        break;
                    case InstaLoginResult.TwoFactorRequired:
                        App.IsTwoFactorRequired = true;
                        Application.Current.MainPage = new VerifyCodePage();
                        break;
                    case InstaLoginResult.ChallengeRequired:
                        App.IsTwoFactorRequired = false;
                        Application.Current.MainPage = new VerifyCodePage();
                        break;
                    // Covers the other results, such as BadPassword and InvalidUser.
                    default:
                        await Application.Current.MainPage.DisplayAlert(AppResources.Warning, result.Info.Message, AppResources.Ok);
                        break;
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Warning, ex.Message, AppResources.Ok);
            }

            IsBusy = false;
        }
    }
}
