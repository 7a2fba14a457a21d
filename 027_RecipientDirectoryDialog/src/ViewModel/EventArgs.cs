/*
 * Carries data between view models and views. RequestCloseWindowEventArgs holds the dialog result
 * a view applies when it closes, SearchContactsEventArgs holds the text a tab filters by, and
 * FlatMessageBoxViewModel holds a confirmation's text and button labels. WindowServiceEventArgs is
 * the only two-way message: a view model raises it with a view model to show, and the handling
 * view writes the outcome into Result.
 */
using System;

namespace RecipientDirectoryDialog.ViewModel
{
    public class RequestCloseWindowEventArgs : EventArgs
    {
        public RequestCloseWindowEventArgs(bool dialogResult)
        {
            DialogResult = dialogResult;
        }

        public bool DialogResult { get; private set; }
    }

    public class SearchContactsEventArgs : EventArgs
    {
        public SearchContactsEventArgs(string searchText)
        {
            SearchText = searchText;
        }

        /// <summary>
        /// A null or empty value makes a tab show all its contacts again.
        /// </summary>
        public string SearchText { get; private set; }
    }

    /// <summary>
    /// The model of a plain message box with one or two buttons.
    /// </summary>
    public class FlatMessageBoxViewModel : ObservableObject
    {
        public FlatMessageBoxViewModel(string message, string okButtonContent, string cancelButtonContent, bool isCancelVisible)
        {
            Message = message;
            OkButtonContent = okButtonContent;
            CancelButtonContent = cancelButtonContent;
            IsCancelVisible = isCancelVisible;
        }

        public string Message { get; private set; }
        public string OkButtonContent { get; private set; }
        public string CancelButtonContent { get; private set; }
        /// <summary>
        /// MyContactsWindow shows OK and Cancel when this is true, and OK alone otherwise.
        /// </summary>
        public bool IsCancelVisible { get; private set; }
    }
}

namespace RecipientDirectoryDialog.Services
{
    /// <summary>
    /// Asks the view to show the window for ViewModel; the view sets Result to its dialog result.
    /// </summary>
    public class WindowServiceEventArgs : EventArgs
    {
        public WindowServiceEventArgs(object viewModel, object parameter)
        {
            ViewModel = viewModel;
            Parameter = parameter;
        }

        public object ViewModel { get; private set; }
        /// <summary>
        /// BySourceContactsViewModel passes its command's owner argument here.
        /// </summary>
        public object Parameter { get; private set; }
        /// <summary>
        /// Stays false when no handler answers, and the by-source tab then leaves its contacts
        /// unchanged.
        /// </summary>
        public bool Result { get; set; }
    }
}
