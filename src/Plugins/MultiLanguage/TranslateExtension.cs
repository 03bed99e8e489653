/*
 * {translator:Translate Key} in XAML: the key's text in AppResources.
 */
using System;
using OrganicFollowers.Plugins.MultiLanguage.Localize;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrganicFollowers.Plugins.MultiLanguage
{
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        /// <summary>
        /// A null key gives an empty string. A key with no resource entry gives the key itself, so
        /// "Ok" with no entry shows "Ok".
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider) =>
            Text == null ? "" : AppResources.ResourceManager.GetString(Text, AppResources.Culture) ?? Text;
    }
}
