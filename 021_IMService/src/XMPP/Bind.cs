/*
 * Performs the resource-binding stage after authentication. When the server's features element
 * arrives, it sends a bind request and, if offered, a session request, each under a generated id
 * recorded in _iqMap. Each iq reply whose id is in the map is counted, and the stage's task
 * completes once replies equal requests. The bind reply supplies the full JID that Roster and the
 * service later read through the JID property.
 */
using System.Threading;
using System.Collections.Generic;
using IMService.XML;
namespace IMService.XMPP
{
    class Bind : XmppNegotiation
    {
        /// <summary>
        /// Counts requests issued; it also numbers the next generated id.
        /// </summary>
        int _iqSendCount;
        int _iqReceiveCount;
        /// <summary>
        /// Ids of requests still awaiting a reply; the stored value is always 0 here.
        /// </summary>
        Dictionary<string, int> _iqMap;
        string _bindIqID;
        JID _jid;

        public Bind(IXmppStream xmppStream, CancellationToken cancellationToken)
            : base(xmppStream, cancellationToken)
        {
            _iqSendCount = 0;
            _iqReceiveCount = 0;
            _iqMap = new Dictionary<string,int>();
        }

        public JID JID
        {
            get
            {
                return _jid;
            }
        }

        protected override void OnParseElement(Element element)
        {
            if ( element is ElementXmlHead || element is ElementStreamHead  )
            {
                return;
            }

            switch (element.Name)
            {
                case "features":
                    foreach (Element child in element.Children)
                    {
                        switch (child.Name)
                        {
                            case "bind":
                                string bindID = GetIq();
                                _iqMap[bindID] = 0;
                                _bindIqID = bindID;
                                _xmppStream.Stream.Write(XmppAPI.Bind(bindID, _xmppStream.XmppConfig.Resource), _cancellationToken);
                                break;
                            case "session":
                                string sessionID = GetIq();
                                _iqMap[sessionID] = 0;
                                _xmppStream.Stream.Write(XmppAPI.Session(_xmppStream.XmppConfig, sessionID), _cancellationToken);
                                break;
                        }
                    }
                    // A features element offering neither bind nor session leaves nothing to wait
                    // for, so the stage fails.
                    if (_iqSendCount == 0)
                    {
                        throw new XMPPConnectionException();
                    }
                    break;
                case "iq":
                    // The iq must carry an id, and the bind reply also a type; a missing attribute
                    // makes the dictionary indexer throw KeyNotFoundException.
                    string iq = element.Attributes["id"];
                    if (_bindIqID == iq)
                    {
                        if (element.Attributes["type"] != "result")
                        {
                            throw new XMPPConnectionException();
                        }
                        // The JID is the text of the first grandchild, i.e. the jid element inside
                        // the bind element of the result iq.
                        _jid = new JID(element.Children[0].Children[0].Value);
                    }
                    // Removing the id means a duplicate reply is not counted twice.
                    if (_iqMap.ContainsKey(iq))
                    {
                        _iqMap.Remove(iq);
                        _iqReceiveCount += 1;
                        if (_iqReceiveCount == _iqSendCount)
                        {
                            _tcs.TrySetResult();
                        }
                    }
                    break;
                default:
                    throw new XMPPConnectionException();
            }
        }

        string GetIq()
        {
            // Ids run startBind00000, startBind00001 and so on, one per request in sending order.
            string iq = "startBind" + _iqSendCount.ToString("00000");
            _iqSendCount += 1;
            return iq;
        }
    }
}
