/*
 * Slack contacts client whose service comes from the Slack contacts factory. Its login is gated
 * twice: first by the JudgeNetVersionIfSupportTls12 check, then by a yes/no opt-in question to the
 * user. The base login runs only when both pass.
 */
using System;
using System.Windows.Forms;

namespace RecipientClient.SlackContacts
{
    internal class SlackContactsClient : Client
    {
        public SlackContactsClient(int id, string name, Microsoft.Win32.RegistryKey regKey, Microsoft.Win32.RegistryKey globalKey) :
            base (id, name, Resources.SLACKCONTACTS_SHORT_DESC, Resources.SLACKCONTACTS_LONG_DESC, Resources.SLACKCONTACTS_ICO, regKey, globalKey) { }

        protected override RecipientService.IRecipientService CreateService(CloudStorageService.IAuthHandler handler)
        {
            return RecipientService.SlackContacts.ServiceFactory.Create(handler);
        }

        public override bool Login(IntPtr owner, RecipientService.IRecipientService service)
        {
            if (!JudgeNetVersionIfSupportTls12(owner, this))
            {
                return false;
            }
            
            // Answering No ends login with false before base login runs; the dialog is shown
            // without the owner window.
            if (System.Windows.Forms.MessageBox.Show(RecipientClient.Properties.Resources.SLACK_OPT_IN_MESSAGE, RecipientClient.Properties.Resources.SLACK_SHORT_DESC, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.No) 
            {
                return false;
            }

            return base.Login(owner, service);
        }
    }
}
