/*
 * Immutable pairing of a Guid with a UserControl, both set once in the constructor and exposed
 * read-only through IUserControlContent.
 */
namespace ZentaRen.HeadCounter.Common
{
    using System;
    using System.Windows.Controls;

    public class UserControlContent : IUserControlContent
    {
        public Guid Id { get; private set; }

        public UserControl Content { get; private set; }

        public UserControlContent(Guid id, UserControl content)
        {
            this.Id = id;
            this.Content = content;
        }
    }
}
