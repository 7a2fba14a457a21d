/*
 * Event a view model raises to ask its window to close; MyContactsWindowViewModel passes true in
 * the event arguments.
 */
using System;
using System.Xml.Serialization;
using RecipientDirectoryDialog.ViewModel;

namespace RecipientDirectoryDialog.Services
{
    interface IDialogResultRequest
    {
        event EventHandler<RequestCloseWindowEventArgs> RequestCloseWindow;
    }
}
