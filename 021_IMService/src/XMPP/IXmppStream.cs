/*
 * Specifies an XMPP stream contract: a config, a settable Stream, a connect task and Close.
 */
using System.IO;
using System.Threading.Tasks;

namespace IMService.XMPP
{
    interface IXmppStream
    {
        XmppConfig XmppConfig { get; }
        Stream Stream { get; set; }

        Task ConnectTask { get; }

        void Close();
    }
}
