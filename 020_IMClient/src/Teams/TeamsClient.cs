/*
 * Teams variant of Client that creates the Teams service through the factory and shows errors in a
 * modal error box.
 */
using System;
using System.Windows.Forms;
using IMClient.Login;

namespace IMClient.Teams
{
    class TeamsClient : Client
    {
        public TeamsClient() : base()
        {
        }

        public override void DisplayErrorMessage(Exception ex)
        {
            // An aggregate holding exactly one inner exception is replaced by that exception
            // before conversion. Aggregates nested more than one level deep are passed on as they
            // are.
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
            return IMService.IMServiceFactory.TeamsService(handler);
        }
    }
}
