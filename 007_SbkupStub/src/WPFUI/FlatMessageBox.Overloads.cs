namespace SbkupStub.WPFUI
{
    using System;
    using System.Windows.Media;

    /// <summary>
    /// The single-button forms the image stub's message helpers call (013 CommonUtil): message or
    /// header and message, an icon, and the text of the one button (OK).
    /// </summary>
    public partial class FlatMessageBox
    {
        public static bool ShowDialog(IntPtr owner, string title, ImageSource icon, string acceptButtonText)
        {
            return ShowDialog(owner, title, icon, acceptButtonText, null, false);
        }

        public static bool ShowDialog(IntPtr owner, string header, string title, ImageSource icon, string acceptButtonText)
        {
            return ShowDialog(owner, header, title, icon, acceptButtonText, null, false);
        }
    }
}
