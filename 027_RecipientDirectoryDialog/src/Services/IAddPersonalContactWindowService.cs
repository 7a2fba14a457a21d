/*
 * Event a view model raises to have the add-personal-contact window shown.
 */
using System;

namespace RecipientDirectoryDialog.Services
{
    interface IAddPersonalContactWindowService
    {
        event EventHandler<WindowServiceEventArgs> AddPersonalContactWindowServiceEvent;
    }
}
