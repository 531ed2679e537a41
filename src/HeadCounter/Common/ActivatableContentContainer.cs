/*
 * Keeps user-control content items keyed by Guid and raises events that tell subscribers which
 * item to show, or that none is shown. The first item added is activated at once, and later items
 * are activated only through ActivateContent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZentaRen.HeadCounter.Common
{
    public class ActivatableContentContainer : IActivatableContentContainer
    {
        /// <summary>
        /// Items stay in insertion order, and duplicate Ids are allowed, in which case a lookup
        /// returns the earliest match.
        /// </summary>
        private readonly List<IUserControlContent> _activatableContentCollection = new List<IUserControlContent>();


        public void AddContent(IUserControlContent content)
        {
            _activatableContentCollection.Add(content);

            // The count equals one only right after the first add, so only that item is activated
            // automatically.
            if (_activatableContentCollection.Count == 1)
            {
                ActivateContent(content.Id);
            }
        }

        public void ActivateContent(Guid key)
        {
            var content = _activatableContentCollection.FirstOrDefault(c => c.Id == key);
            // An unknown key raises no event.
            if (content != null)
            {
                OnContentActivated(new ContentActivatedEventArgs(content));
            }
        }

        public void DeactivateContent()
        {
            OnContentDeactivated();            
        }


        public event EventHandler<ContentActivatedEventArgs> ContentActivated;
        public event EventHandler ContentDeactivated;

        
        protected virtual void OnContentActivated(ContentActivatedEventArgs e)
        {
            // The handler is copied to a local first so that an unsubscribe between the null check
            // and the call cannot cause a NullReferenceException.
            var contentActivated = ContentActivated;
            if (contentActivated != null) contentActivated(this, e);                        
        }

        protected virtual void OnContentDeactivated()
        {
            var contentDeactivated = ContentDeactivated;
            if (contentDeactivated != null) contentDeactivated(this, new EventArgs());
        }
    }
}
