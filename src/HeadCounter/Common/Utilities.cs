/*
 * Opens a hyperlink's address through the shell's default handler, then marks the event handled so
 * WPF does not navigate itself.
 */
using System.Diagnostics;
using System.Windows.Navigation;

namespace ZentaRen.HeadCounter.Common
{
    public static class Utilities
    {
        public static void HyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
