/*
 * An immutable roster contact: the id and name passed in are returned unchanged, and first name,
 * last name, organization and label are always empty strings.
 */
namespace IMService.XMPP
{
    /// <summary>
    /// A roster item: its JID is the id messages are addressed to.
    /// </summary>
    internal class XmppFriend : IFriend
    {
        private readonly string _id;
        private readonly string _name;
        private readonly XmppService _xmppService;

        public XmppFriend(string id, string name, XmppService xmppService)
        {
            _id = id;
            _name = name;
            _xmppService = xmppService;
        }

        public string Id { get { return _id; } }

        public string Name { get { return _name; } }

        public string FirstName { get { return string.Empty; } }

        public string LastName { get { return string.Empty; } }

        public string Organization { get { return string.Empty; } }

        public string Label { get { return string.Empty; } }
    }
}
