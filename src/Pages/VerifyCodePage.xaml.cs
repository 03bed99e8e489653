/*
 * Sets up the two-factor code screen's page model with the page's navigation, and makes finishing
 * entry in the code field run the button's login command.
 */
using OrganicFollowers.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrganicFollowers.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerifyCodePage : ContentPage
    {
        public VerifyCodePage()
        {
            InitializeComponent();
            BindingContext = new VerifyCodePageModel(Navigation);

            EntryVerifyCode.Completed += (s, e) =>
            {
                // The cast holds only while BindingContext remains the model set above.
                var pageModel = (VerifyCodePageModel)BindingContext;
                pageModel.LoginCommand.Execute(null);

            };

        }

    }
}
