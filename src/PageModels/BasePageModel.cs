/*
 * Base of the page models: raises PropertyChanged for the properties that change, and holds what
 * every page binds (the busy overlay, the title and whether ads show).
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using OrganicFollowers.Plugins;

namespace OrganicFollowers.PageModels
{
    public class BasePageModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set => SetPropertyValue(ref _isBusy, value);
        }

        private string _pageTitle;
        public string PageTitle
        {
            get => _pageTitle;
            set => SetPropertyValue(ref _pageTitle, value);
        }

        public bool IsShowAds => AppSettings.IsShowAds;

        /// <summary>
        /// Sets the field and raises PropertyChanged; returns whether the value changed.
        /// </summary>
        protected bool SetPropertyValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
