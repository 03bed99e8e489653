/*
 * Loads the page's markup, then makes a LikePageModel the source of every binding.
 */
using OrganicFollowers.PageModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrganicFollowers.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LikePage : ContentPage
    {
        public LikePage()
        {
            InitializeComponent();
            // Passing Navigation lets the model push or pop pages on this page's stack.
            BindingContext = new LikePageModel(Navigation);
        }
    }
}
