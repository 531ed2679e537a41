/*
 * Carries the content item chosen by ActivateContent to the subscribers of ContentActivated.
 */
using System;

namespace ZentaRen.HeadCounter.Common
{
    public class ContentActivatedEventArgs : EventArgs
    {
        public readonly IUserControlContent ActivatedContent;

        public ContentActivatedEventArgs(IUserControlContent activatedContent)
        {
            ActivatedContent = activatedContent;
        }
    }
}
