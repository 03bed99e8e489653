/*
 * Keeps the WhiteList setting in sync with the list on screen. Adding appends the typed name and
 * deleting removes the name beside the tapped button; both then rebuild the list view from the
 * saved setting.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using OrganicFollowers.Helper;
using OrganicFollowers.Plugins;
using System.Linq;

namespace OrganicFollowers.Pages.SubPages
{
    public partial class WhiteListPage : ContentPage
    {
        public ObservableCollection<WhiteListModel> WhiteListUsers { get { return list; } }
        private ObservableCollection<WhiteListModel> list = new ObservableCollection<WhiteListModel>();

        public WhiteListPage()
        {
            InitializeComponent();

			FillListItems(AppSettings.WhiteList.ToList());
        }

        public void ButtonDelete_Click(System.Object Sender, System.EventArgs args)
        {
            // Takes the name from the Label that is the first child of the button's row
            // StackLayout; reordering the item template would break this cast.
            Label UserName = (Label)((StackLayout)((Button)Sender).Parent).Children[0];

            AppSettings.WhiteList = AppSettings.WhiteList.Remove(UserName.Text);

            FillListItems(AppSettings.WhiteList.ToList());
        }

        public void ButtonAdd_Click(System.Object Sender, System.EventArgs args)
        {
            // An empty entry adds an empty segment here, which FillListItems later skips.
            AppSettings.WhiteList = AppSettings.WhiteList + "," + Entry.Text;

            FillListItems(AppSettings.WhiteList.ToList());
        }

        private void FillListItems(List<string> itemList)
        {
            list = new ObservableCollection<WhiteListModel>();

            foreach (var item in itemList)
			{
                // Skips empty segments, such as those left by an empty add.
                if(!string.IsNullOrEmpty(item))
				    list.Add(new WhiteListModel { UserName = item });
			}

            // Reversed so the most recently appended name shows at the top.
            ListViewUser.ItemsSource = list.Reverse();
        }
    }
}
