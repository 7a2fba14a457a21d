using System;
using System.Reflection;
using System.Windows.Interop;
using RecipientDirectoryDialog.Model;
using RecipientDirectoryDialog.ViewModel;
using RecipientDirectoryDialog.Views;

namespace RecipientDirectoryDialog
{
    /// <summary>
    /// The entry the host calls to show the My Contacts dialog over its window.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public static class RecipientDirectory
    {
        /// <summary>
        /// Returns true when the user closed the dialog with its push button; the selected and the
        /// (possibly edited) personal recipients are handed back either way.
        /// </summary>
        public static bool ShowMyContacts(IntPtr owner, IRecipientManager recipientManager, RecipientList recipientList, string preSelectedAddresses,
            DialogMode mode, out RecipientList selectedRecipientList, out RecipientList personalRecipientList)
        {
            var viewModel = new MyContactsWindowViewModel(recipientManager, recipientList, preSelectedAddresses, mode);
            var window = new MyContactsWindow(viewModel);
            if (owner != IntPtr.Zero)
                new WindowInteropHelper(window).Owner = NativeMethods.GetAncestor(owner, NativeMethods.GA_ROOT);
            bool result = window.ShowDialog() == true;
            selectedRecipientList = viewModel.SelectedRecipientList;
            personalRecipientList = viewModel.PersonalRecipientList;
            return result;
        }
    }
}
