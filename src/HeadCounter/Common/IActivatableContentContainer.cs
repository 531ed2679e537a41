/*
 * Registers content under Guid keys, activates an entry by key, deactivates without one, and
 * raises an event for each change.
 */
using System;

namespace ZentaRen.HeadCounter.Common
{
    public interface IActivatableContentContainer
    {
        void AddContent(IUserControlContent content);
        void ActivateContent(Guid key);
        void DeactivateContent();

        event EventHandler<ContentActivatedEventArgs> ContentActivated;
        event EventHandler ContentDeactivated;
    }
}
