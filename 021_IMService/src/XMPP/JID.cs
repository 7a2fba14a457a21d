/*
 * Parses an XMPP address by splitting at the first '/' and then at the first '@' before it, and
 * keeps the full text for ToString.
 */
namespace IMService.XMPP
{
    /// <summary>
    /// An XMPP address "user@domain/resource" as the server bound it.
    /// </summary>
    public class JID
    {
        public readonly string fullname;
        public readonly string user;
        public readonly string domain;
        public readonly string resource;

        public JID(string fullname)
        {
            this.fullname = fullname;
            string bare = fullname;
            int slash = fullname.IndexOf('/');
            if (slash >= 0)
            {
                resource = fullname.Substring(slash + 1);
                bare = fullname.Substring(0, slash);
            }
            int at = bare.IndexOf('@');
            user = at >= 0 ? bare.Substring(0, at) : string.Empty;
            domain = at >= 0 ? bare.Substring(at + 1) : bare;
        }

        public override string ToString()
        {
            return fullname;
        }
    }
}
