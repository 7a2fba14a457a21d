/*
 * Slack variant of Client that creates the Slack service, shows errors the same way as the other
 * clients, and guards login with a TLS 1.2 check and an opt-in prompt.
 */
using System;
using System.Windows.Forms;
using IMClient.Login;

namespace IMClient.Slack
{
    class SlackClient : Client
    {
        public SlackClient() : base()
        {
        }

        public override void DisplayErrorMessage(Exception ex)
        {
            // A single-inner aggregate is unwrapped one level only before conversion.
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
            return IMService.IMServiceFactory.SlackService(handler);
        }

        /// <summary>
        /// Both checks run before base.Login. If JudgeNetVersionIfSupportTls12 returns false, or
        /// the user answers No to the opt-in box, the method returns false without calling
        /// base.Login.
        /// </summary>
        public override bool Login(IntPtr owner, IMService.IIMService service)
        {
            if (!JudgeNetVersionIfSupportTls12(owner, this))
            {
                return false;
            }

            // Slack オプトイン
            if (MessageBox.Show(Properties.Resources.SLACK_OPT_IN_MESSAGE,
                Properties.Resources.SLACK_SHORT_DESC,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Information) == DialogResult.No)
            {
                return false;
            }
            return base.Login(owner, service);
        }
    }
}
