/*
 * The sign-in screen, bound to a LoginPageModel with the page's navigation.
 */
using OrganicFollowers.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrganicFollowers.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
            BindingContext = new LoginPageModel(Navigation);
        }
    }
}
