/*
 * XmlSerializer mapping for CardDAV multistatus answers: multistatus holds responses, each
 * response holds an href and a propstat, and the propstat holds a prop and a status line. Prop
 * gathers every property the requests ask for, but an answer fills only the ones its request
 * named, so the rest stay null.
 */
using System.Xml.Serialization;

namespace RecipientService.CardDav
{
    /// <summary>
    /// The WebDAV multistatus answer of CardDAV PROPFIND and REPORT requests.
    /// </summary>
    [XmlRoot("multistatus", Namespace = "DAV:")]
    public class MultiStatus
    {
        /// <summary>
        /// Each response element of the answer becomes one entry of this array.
        /// </summary>
        [XmlElement("response", Namespace = "DAV:")]
        public Response[] responses;
    }

    public class Response
    {
        [XmlElement("href", Namespace = "DAV:")]
        public string href;

        [XmlElement("propstat", Namespace = "DAV:")]
        public PropStat propStat;
    }

    public class PropStat
    {
        [XmlElement("prop", Namespace = "DAV:")]
        public Prop prop;

        [XmlElement("status", Namespace = "DAV:")]
        public string status;
    }

    public class Prop
    {
        [XmlElement("current-user-principal", Namespace = "DAV:")]
        public Href principal;

        /// <summary>
        /// Elements must match both name and namespace. The CardDAV properties use the urn
        /// namespace, while the rest use "DAV:".
        /// </summary>
        [XmlElement("addressbook-home-set", Namespace = "urn:ietf:params:xml:ns:carddav")]
        public Href homeSet;

        [XmlElement("resourcetype", Namespace = "DAV:")]
        public ResourceType resourceType;

        [XmlElement("getetag", Namespace = "DAV:")]
        public string etag;

        /// <summary>
        /// The contact's vCard text, kept as a plain string.
        /// </summary>
        [XmlElement("address-data", Namespace = "urn:ietf:params:xml:ns:carddav")]
        public string data;
    }

    public class Href
    {
        [XmlElement("href", Namespace = "DAV:")]
        public string href;
    }

    public class ResourceType
    {
        /// <summary>
        /// Typed as object because only the element's presence matters, not its content.
        /// </summary>
        [XmlElement("collection", Namespace = "DAV:")]
        public object collection;

        /// <summary>
        /// Present (non-null) only for address books.
        /// </summary>
        [XmlElement("addressbook", Namespace = "urn:ietf:params:xml:ns:carddav")]
        public object book;
    }
}
