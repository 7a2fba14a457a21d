/*
 * Secures the connection as the first negotiation stage after the TCP connect. With UseSSL set,
 * TLS starts straight away on the raw stream. Otherwise a stream header is sent, the server's
 * features are read, starttls is requested, and TLS starts when proceed arrives. In both paths the
 * SslStream replaces the shared stream, so later stages read and write through it.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Threading;
using IMService.XML;
namespace IMService.XMPP
{
    class StartTLS : XmppNegotiation
    {
        public StartTLS(IXmppStream xmppStream, CancellationToken cancellationToken)
            : base(xmppStream, cancellationToken)
        {
        }

        /// <summary>
        /// Overrides the base so that the direct-TLS path skips both the stream header and the read
        /// loop.
        /// </summary>
        protected override void Negotiation()
        {
            if (_xmppStream.XmppConfig.UseSSL)
            {
                InitSSL(SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12);
                _tcs.TrySetResult();
                return;
            }
            DoNegotiation().ContinueWithTCS(_tcs, () => ReadCircle());
        }

        protected override void OnParseElement(Element element)
        {
            if (element is ElementXmlHead || element is ElementStreamHead)
            {
                return;
            }

            switch (element.Name)
            {
                case "features":
                    foreach (Element child in element.Children)
                    {
                        if (child.Name == "starttls")
                        {
                            // After requesting starttls the handler returns, and the loop keeps
                            // reading, expecting proceed next.
                            _xmppStream.Stream.Write(XmppAPI.StartTLS(), _cancellationToken);
                            return;
                        }
                    }
                    // A features element without starttls falls through to the throw below, so
                    // this stage never continues in plain text.
                    break;
                case "proceed":
                    InitSSL(SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12);
                    _tcs.TrySetResult();
                    return;
                default:
                    throw new XMPPConnectionException();
            }

            throw new XMPPConnectionException();
        }

        bool InitSSL(SslProtocols protocol)
        {
            // Built over the current stream with leaveInnerStreamOpen false, so closing the
            // SslStream also closes the network stream.
            SslStream sslStream = new SslStream(_xmppStream.Stream, false, new RemoteCertificateValidationCallback(ValidateCertificate), null);
            try
            {
                // The configured server name is the host checked against the certificate, and the
                // final true turns on revocation checking.
                sslStream.AuthenticateAsClient(_xmppStream.XmppConfig.Server, null, protocol, true);
            }
            catch (Exception e)
            {
                // The error reported depends on the runtime. A version below 4.6 reports an
                // upgrade, plus a patch download when GetUpdatePackage is false. Otherwise a false
                // GetUpdatePackage reports a patch download, and only then is the original
                // exception wrapped.
                double version =  Utils.GetNetVersion();
                bool hasUpdate = Utils.GetUpdatePackage();
                if (version < 4.6)
                {
                    if (!hasUpdate)
                    {
                        throw new XMPPUpgradeNetVersionAndDownLoadPatch();
                    }
                    throw new XMPPUpgradeNetVersion();
                }
                if (!hasUpdate)
                {
                    throw new XMPPDownLoadPatch();
                }
                throw new XMPPConnectionException(e);
            }
            // Setting Stream here replaces the stream that every stage in the chain reads and
            // writes, so all later traffic goes through TLS.
            _xmppStream.Stream = sslStream;
            return true;
        }

        bool ValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Accepts a certificate only when the platform reports no policy errors.
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
