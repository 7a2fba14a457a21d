/*
 * Runs SASL PLAIN authentication as one XMPP negotiation step, with the username and password
 * fixed at construction. OnParseElement gets each parsed element and ignores XML and stream
 * headers. A features element has its mechanisms child passed to SelectMachanism, which writes the
 * auth element only if PLAIN is offered. A success element completes the base class's _tcs. A
 * failure element raises XMPPUnauthorizedAccessException, and any other element raises
 * XMPPConnectionException.
 */
using IMService.XML;
using IMService.XMPP;
using SecureStringOperations;
using System;
using System.Text;
using System.Threading;

namespace IMService.CommonXMPP
{
    class CommonServiceSASL : XmppNegotiation
    {
        private string _username;
        private MelveRix _password;

        public CommonServiceSASL(IXmppStream xmppStream, string username, MelveRix password, CancellationToken cancellationToken)
            : base(xmppStream, cancellationToken)
        {
            this._username = username;
            this._password = password;
        }

        protected override void OnParseElement(XML.Element element)
        {
            if (element is ElementXmlHead || element is ElementStreamHead)
            {
                return;
            }
            else if (element.Name == "features" && element.Children.Count > 0)
            {
                foreach (var child in element.Children)
                {
                    if (child.Name == "mechanisms")
                    {
                        SelectMachanism(child);
                        return;
                    }
                }
            }
            else if (element.Name == "success")
            {
                _tcs.TrySetResult();
                return;
            }
            else if (element.Name == "failure")
            {
                throw new XMPPUnauthorizedAccessException();
            }
            throw new XMPPConnectionException();
        }

        void SelectMachanism(Element element)
        {
            // Only PLAIN is accepted, so a server that offers only other mechanisms ends the
            // negotiation with NotSupportedException.
            foreach (var child in element.Children)
            {
                if (child.Value == "PLAIN")
                {
                    StartPlainMechanism();
                    return;
                }
            }
            throw new NotSupportedException();
        }
        void StartPlainMechanism()
        {
            // Builds the PLAIN message as an empty authorization id, NUL, username, NUL, password.
            // For user "bob" and password "pw" that is 7 characters and 7 UTF-8 bytes, which
            // base64-encode to 12 characters inside the auth element.
            StringBuilder plain = new StringBuilder();
            plain.Append('\0');
            plain.Append(this._username);
            plain.Append('\0');
            // The password is kept as the user typed it and goes in as it stands.
            try
            {
                plain.Append(this._password.ToString());
            }
            finally
            {
                byte[] passwordBuffer = System.Text.UTF8Encoding.UTF8.GetBytes(plain.ToString());
                string pwd = Convert.ToBase64String(passwordBuffer, 0, passwordBuffer.Length);
                // The builder is cleared and reused for the XML, so only the base64 form reaches
                // the stream.
                plain.Length = 0;
                plain.Append("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>");
                plain.Append(pwd);
                plain.Append("</auth>");
            }
            _xmppStream.Stream.Write(plain.ToString(), _cancellationToken);
        }
    }
}
