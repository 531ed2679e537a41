/*
 * Base for view models. It raises PropertyChanged for a named property and pairs Initialise with
 * Dispose, which call the SubscribeEvents and UnsubscribeEvents hooks. Both hooks do nothing
 * unless a subclass overrides them.
 */
using System;
using System.ComponentModel;

namespace ZentaRen.HeadCounter.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        #region Change Notification
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Events

        protected virtual void SubscribeEvents()
        {
        }

        protected virtual void UnsubscribeEvents()
        {
        }

        #endregion

        public void Initialise()
        {
            SubscribeEvents();
        }

        public void Dispose()
        {
            UnsubscribeEvents();
        }
    }
}
