/*
 * Office365 variant of Client that creates the Office365 service through the factory and shows
 * errors in a modal error box.
 */
using System;
using System.Windows.Forms;
using IMClient.Login;

namespace IMClient.Office365
{
    class Office365Client : Client
    {
        public Office365Client() : base()
        {
        }

        public override void DisplayErrorMessage(Exception ex)
        {
            // Only one level is unwrapped: an aggregate with a single inner exception is replaced
            // by that exception, and any other aggregate is converted as it is.
            if (ex is AggregateException aggEx)
            {
                var innerExceptions = aggEx.InnerExceptions;
                if (innerExceptions.Count == 1)
                {
                    ex = innerExceptions[0];
                }
            }
            var errorMessage = ConvertException(ex);
            ErrorMessageBox.Show(_owner, errorMessage, Properties.Resources.ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        protected override IMService.IIMService CreateService(IMService.IAuthHandler handler)
        {
            return IMService.IMServiceFactory.Office365Service(handler);
        }
    }
}
