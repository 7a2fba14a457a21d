/*
 * Facebook client that builds its service through the Facebook factory. When a failure is
 * reported, it shows an error box only for XMPP connection errors. It first unwraps an
 * AggregateException that holds a single inner exception, so task-wrapped failures still match.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.ServiceModel;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

using IMClient.Properties;

using IMService;

namespace IMClient.Facebook
{
    class FacebookClient : Client
    {
        public FacebookClient()
            : base()
        {
        }

        public override void DisplayErrorMessage(Exception ex)
        {
            if (ex is AggregateException)
            {
                ReadOnlyCollection<Exception> readOnlyCollection = (ex as AggregateException).InnerExceptions;
                if (readOnlyCollection.Count == 1)
                {
                    ex = readOnlyCollection[0];
                }
            }

            // Any other exception type, or an aggregate with zero or several inner exceptions, is
            // dropped without showing anything.
            if (ex is XMPPConnectionException)
            {
                ErrorMessageBox.Show(_owner, Resources.FACEBOOK_DEPRECATED_API_DESC, Resources.ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        protected override IIMService CreateService(IAuthHandler handler)
        {
            return IMServiceFactory.FacebookService(handler);
        }
    }
}
