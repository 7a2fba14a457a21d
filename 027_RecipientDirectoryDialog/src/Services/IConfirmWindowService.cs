/*
 * Event a view model raises to request a confirmation window, such as the empty-selection warning.
 */
using System;

namespace RecipientDirectoryDialog.Services
{
    interface IConfirmWindowService
    {
        event EventHandler<WindowServiceEventArgs> ConfirmWindowServiceEvent;
    }
}
