namespace DormeTix.WPFUI
{
    using System;
    using System.Windows.Media;

    /// <summary>
    /// The single-button form that CommonUtil's message helpers call: the message, an icon and
    /// the text of the one button (OK).
    /// </summary>
    public partial class FlatMessageBox
    {
        public static bool ShowDialog(IntPtr owner, string title, ImageSource icon, string acceptButtonText)
        {
            return ShowDialog(owner, title, icon, acceptButtonText, null, false);
        }
    }
}
