/*
 * Builds the unfollow screen from its markup, binds it to an UnFollowPageModel that gets this
 * page's navigation, and opens the white list page modally.
 */
using System;
using OrganicFollowers.Pages.SubPages;
using OrganicFollowers.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrganicFollowers.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnFollowPage : ContentPage
    {
        public UnFollowPage()
        {
            InitializeComponent();
            BindingContext = new UnFollowPageModel(Navigation);
        }
        
        void ButtonWhiteList_Clicked(object sender, EventArgs e)
        {
            // The push is not awaited, so the handler returns before the modal page finishes
            // appearing.
            Navigation.PushModalAsync(new WhiteListPage());
        }
    }
}
