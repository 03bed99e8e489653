/*
 * Loads the page's XAML layout, then binds it to a FollowPageModel that receives the page's
 * navigation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using OrganicFollowers.PageModels;

namespace OrganicFollowers.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FollowPage : ContentPage
    {
        public FollowPage()
        {
            InitializeComponent();

            // Set after InitializeComponent, once the bound controls exist.
            BindingContext = new FollowPageModel(Navigation);
        }
    }
}
