/*
 * GTalk client that checks the browser setup before the base login runs. It blocks sign-in when
 * Internet Explorer is the default browser and the WebBrowser control's major version is below 10,
 * and shows a prompt with a download link instead. Its service comes from the GTalk factory, and
 * its error display reacts only to XMPP connection errors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.ServiceModel;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

using IMClient.Properties;

using IMService;

namespace IMClient.GTalk
{
    class GTalkClient : Client
    {
        public GTalkClient()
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

            // Unlike the Google Chat client, this shows no message for other exception kinds.
            if (ex is XMPPConnectionException)
            {
                ErrorMessageBox.Show(_owner, Resources.GTALK_DEPRECATED_API_DESC, Resources.ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        public override bool Login(IntPtr owner, IIMService service)
        {
            // A false result returns before the base login, so the service passed in is never used
            // for sign-in.
            if (!GTalkClient.GoogleServiceWithWebJudgeIeVersionIfSupportIe9(owner, this))
            {
                return false;
            }

            return base.Login(owner, service);
        }

        static private bool GoogleServiceWithWebJudgeIeVersionIfSupportIe9(IntPtr owner, Client client)
        {
            // Any client other than a GTalkClient skips the browser check and passes.
            if (!(client is GTalkClient))
            {
                return true;
            }
            
            bool result = true;

            WebBrowser web = new WebBrowser();
            // The WebBrowser control reports the installed IE engine version. For example, major
            // version 9 with IE as the default browser fails, while 11 passes.
            int version = web.Version.Major;
            string message = string.Empty;

            Dictionary<string, string> dic = new Dictionary<string, string>();
            if (Client.CheckIEDefaultWebBrowser() && version < 10)
            {
                message = Resources.GOOGLESERVICEWEB_UPGRADE_IE_VERSION;
                dic.Add("GTalk", null);
                dic.Add("9.0", Client.Ie9DownloadPath);
                
                Client.ShowPromptWithLinkDialogForm(owner, message, dic);

                result = false;
            }

            return result;
        }

        protected override IIMService CreateService(IAuthHandler handler)
        {
            return IMServiceFactory.GTalkService(handler);
        }
    }
}
