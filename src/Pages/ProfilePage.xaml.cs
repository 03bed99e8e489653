/*
 * Builds the profile page from its XAML, sets the close-ads button's visibility from the ads
 * setting, then binds the page to a ProfilePageModel.
 */
using OrganicFollowers.Plugins;
using OrganicFollowers.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrganicFollowers.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        public ProfilePage()
        {
            // This must run first, because named elements such as ButtonCloseAds stay null until
            // the XAML is loaded.
            InitializeComponent();

            //showing close ads while ads show
            ButtonCloseAds.IsVisible = AppSettings.IsShowAds;

            BindingContext = new ProfilePageModel(Navigation);
        }
    }
}
