/*
 * Google Chat client that creates its service through the Google Chat factory. It shows every
 * error in a message box, whatever its type, with text produced from the exception by
 * Client.ConvertException.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.ServiceModel;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

using IMClient.Properties;

using IMService;

namespace IMClient.GoogleChat
{
    class GoogleChatClient : Client
    {
        public GoogleChatClient()
            : base()
        {
        }

        public override void DisplayErrorMessage(Exception ex)
        {
            AggregateException aggregateEx = (ex as AggregateException);
            // An aggregate holding one inner exception is reported as that inner exception.
            // Otherwise the aggregate itself is converted to text.
            if (aggregateEx != null)
            {
                ReadOnlyCollection<Exception> readOnlyCollection = aggregateEx.InnerExceptions;
                if (readOnlyCollection.Count == 1)
                {
                    ex = readOnlyCollection[0];
                }
            }
            
            string message = Client.ConvertException(ex);

            ErrorMessageBox.Show(_owner, message, Resources.ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        protected override IIMService CreateService(IAuthHandler handler)
        {
            return IMServiceFactory.GoogleChatService(handler);
        }
    }
}
