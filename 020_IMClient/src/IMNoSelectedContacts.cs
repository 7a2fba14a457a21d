/*
 * Exception type carrying no message or extra data of its own.
 */
using System;

namespace IMClient
{
    class IMNoSelectedContacts : Exception
    {
        public IMNoSelectedContacts()
        {
        }
    }
}
