/*
 * Shows the caller's list of users as a templated list on a page laid out in XAML.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrganicFollowers.Pages.SubPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserListPage : ContentPage
    {
        public UserListPage(List<UserListModel> users)
        {
            InitializeComponent();
            // Must come after InitializeComponent, which creates ListViewUser; each item supplies
            // the ProfilePicUrl and UserName bindings.
            ListViewUser.ItemsSource = users;
        }
    }
}
