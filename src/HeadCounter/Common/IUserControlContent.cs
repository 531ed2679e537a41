/*
 * Pairs a WPF UserControl with the Guid key a content container stores it under.
 */
using System;
using System.Windows.Controls;

namespace ZentaRen.HeadCounter.Common
{
    public interface IUserControlContent
    {
        Guid Id { get; }
        UserControl Content { get; }
    }
}
