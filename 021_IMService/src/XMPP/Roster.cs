/*
 * Fetches the contact list once binding is done. It sends the roster request using the JID from
 * the Bind stage it wraps, then reads replies until the iq with the request's id arrives. A result
 * reply's first child's items become XmppFriend objects tied to the owning service. An error of
 * type cancel fails the stage.
 */
using System.Threading;
using IMService.XML;
using System.Collections.Generic;
namespace IMService.XMPP
{
    class Roster : XmppNegotiation
    {
        string _rosterIqID;
        List<IFriend> _friendList;
        XmppService _xmppService;
        Bind _bind;

        /// <summary>
        /// Wraps the Bind stage as its stream, so it starts only after Bind's task completes and
        /// can read Bind's JID.
        /// </summary>
        public Roster(Bind xmppStream, XmppService xmppService, CancellationToken cancellationToken)
            : base(xmppStream, cancellationToken)
        {
            _xmppService = xmppService;
            _bind = xmppStream;
        }

        public List<IFriend> FriendList
        {
            get
            {
                return _friendList;
            }
        }

        /// <summary>
        /// Sends only the roster query, not a new stream header, since the stream is reused as Bind
        /// left it.
        /// </summary>
        protected override System.Threading.Tasks.Task DoNegotiation()
        {
            _rosterIqID = "RosterIqID";
            return _xmppStream.Stream.WriteAsync(XmppAPI.Roster(_rosterIqID, _bind.JID), _cancellationToken);
        }

        protected override void OnParseElement(Element element)
        {
            if (element.Name == "iq")
            {
                // Any non-error reply to the request counts as the roster; its first child,
                // normally the query element, holds one item per contact.
                if (element.Attributes["id"] == _rosterIqID && element.Attributes["type"] != "error")
                {
                    ReadRoster(element.Children[0]);
                    _tcs.TrySetResult();
                }

                if (element.Attributes["type"] == "error")
                {
                    foreach (Element child in element.Children)
                    {
                        // Only a cancel-type error is fatal; other error types fall through.
                        if (child.Name == "error" && child.Attributes["type"] == "cancel")
                        {
                            throw new XMPPConnectionException();
                        }
                    }
                    // An ignored error to the roster request ends the stage with no contacts.
                    if (element.Attributes["id"] == _rosterIqID)
                    {
                        _friendList = new List<IFriend>();
                        _tcs.TrySetResult();
                    }
                }
                return;
            }
            // Anything other than an iq, such as a presence or message arriving during this stage,
            // fails the connection.
            throw new XMPPConnectionException();
        }

        void ReadRoster(Element element)
        {
            _friendList = new List<IFriend>();
            foreach (Element child in element.Children)
            {
                // Each item needs a jid attribute; its name attribute, when present, replaces the
                // jid as the display name.
                string id = child.Attributes["jid"];
                string name = id;
                if (child.Attributes.ContainsKey("name"))
                {
                    name = child.Attributes["name"];
                }
                _friendList.Add(new XmppFriend(id, name, _xmppService));
            }
        }
    }
}
