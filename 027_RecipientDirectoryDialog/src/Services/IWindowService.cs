/*
 * Shows a window described by the event arguments and returns a boolean outcome.
 */
using System.Xml.Serialization;

namespace RecipientDirectoryDialog.Services
{
    interface IWindowService
    {
        bool ShowWindow(WindowServiceEventArgs e);
    }
}
