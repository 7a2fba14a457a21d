// Stands in for an Exchange server on 127.0.0.1: POX autodiscover (/autodiscover/autodiscover.xml)
// and EWS SOAP (/EWS/Exchange.asmx: GetFolder, FindFolder, FindItem, GetItem, ExpandDL) over the
// contacts folders, contacts and contact groups it is given, for one mailbox behind Basic
// authentication. Point RECIPIENTS_EXCHANGE_AUTODISCOVER_URL at BaseUrl.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace ContactsStandIn
{
    public class EwsContact
    {
        public string Id, GivenName, Surname, CompanyName, BusinessPhone, City;
        public string[] Emails = new string[0];
    }

    public class EwsGroup
    {
        public string Id, DisplayName;
        public string[] MemberIds = new string[0];
    }

    public class EwsFolder
    {
        public string Id, DisplayName, ParentId;
        public List<EwsContact> Contacts = new List<EwsContact>();
        public List<EwsGroup> Groups = new List<EwsGroup>();
    }

    public class EwsServer : IDisposable
    {
        static readonly XNamespace T = "http://schemas.microsoft.com/exchange/services/2006/types";
        static readonly XNamespace M = "http://schemas.microsoft.com/exchange/services/2006/messages";
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace AutodiscoverResponse = "http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006";
        static readonly XNamespace OutlookResponse = "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a";

        readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// The mailbox (its e-mail address signs in) and its contacts folders; the first folder is
        /// the Contacts folder, the others name their parent.
        /// </summary>
        public string Mailbox = "owner@contoso.test", Password = "Secret12";
        public List<EwsFolder> Folders = new List<EwsFolder> { new EwsFolder { Id = "contacts", DisplayName = "Contacts" } };

        public EwsServer()
        {
            for (int port = new Random().Next(40000, 60000); ; port++)
            {
                try
                {
                    BaseUrl = "http://127.0.0.1:" + port;
                    _listener.Prefixes.Add(BaseUrl + "/");
                    _listener.Start();
                    break;
                }
                catch (HttpListenerException)
                {
                    _listener.Prefixes.Clear();
                }
            }
            _listener.BeginGetContext(OnContext, null);
        }

        public string BaseUrl { get; private set; }

        public void Dispose()
        {
            _listener.Close();
        }

        void OnContext(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(ar);
                _listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return;
            }
            XElement answer;
            int status = 200;
            try
            {
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                if (!Authorized(context.Request))
                {
                    context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"" + BaseUrl + "\"");
                    Reply(context, 401, null);
                    return;
                }
                XDocument request = XDocument.Parse(body);
                string path = context.Request.Url.AbsolutePath.ToLowerInvariant();
                if (path == "/autodiscover/autodiscover.xml")
                    answer = Autodiscover(request.Descendants().First(e => e.Name.LocalName == "EMailAddress").Value);
                else if (path == "/ews/exchange.asmx")
                    answer = Envelope(Operation(request.Root.Element(Soap + "Body").Elements().First()));
                else
                {
                    Reply(context, 404, null);
                    return;
                }
            }
            catch (Exception exception)
            {
                status = 500;
                // Any failure, including an unknown folder id from FindFolder, an unrecognised
                // operation or a malformed request, becomes a SOAP fault with status 500 here,
                // whereas Exchange reports a missing folder or item as an Error response message
                // inside a normal 200 response.
                answer = Envelope(new XElement(Soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", exception.Message)));
            }
            Reply(context, status, answer);
        }

        bool Authorized(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic "))
                return false;
            return Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))) == Mailbox + ":" + Password;
        }

        XElement Autodiscover(string email)
        {
            XElement response = string.Equals(email, Mailbox, StringComparison.OrdinalIgnoreCase)
                ? new XElement(OutlookResponse + "Response",
                    new XElement(OutlookResponse + "User", new XElement(OutlookResponse + "AutoDiscoverSMTPAddress", Mailbox)),
                    new XElement(OutlookResponse + "Account",
                        new XElement(OutlookResponse + "AccountType", "email"),
                        new XElement(OutlookResponse + "Action", "settings"),
                        new XElement(OutlookResponse + "Protocol",
                            new XElement(OutlookResponse + "Type", "EXCH"),
                            new XElement(OutlookResponse + "EwsUrl", BaseUrl + "/EWS/Exchange.asmx"))))
                : new XElement(AutodiscoverResponse + "Response",
                    new XElement(AutodiscoverResponse + "Error", new XElement(AutodiscoverResponse + "ErrorCode", 500),
                        new XElement(AutodiscoverResponse + "Message", "The e-mail address cannot be found.")));
            return new XElement(AutodiscoverResponse + "Autodiscover", response);
        }

        XElement Operation(XElement operation)
        {
            string name = operation.Name.LocalName;
            XElement message;
            switch (name)
            {
                case "GetFolder":
                    // Every requested folder goes into one Folders element under a single response
                    // message, whereas EWS returns one GetFolderResponseMessage for each folder id
                    // in the request.
                    var ids = operation.Element(M + "FolderIds").Elements().Select(e => (string)e.Attribute("Id"));
                    message = Success(name, new XElement(M + "Folders", ids.Select(id => FolderXml(FindFolder(id)))));
                    break;
                case "FindFolder":
                    EwsFolder parent = FindFolder(ParentId(operation));
                    // FolderShape and any Restriction in the request are ignored, so every child
                    // folder comes back with only its id and display name, while EWS filters
                    // folders and returns the properties the shape asks for.
                    var folders = Descendants(parent, operation.Attribute("Traversal").Value == "Deep").ToList();
                    message = Success(name, Page(operation.Element(M + "IndexedPageFolderView"), folders, "Folders", FolderXml));
                    break;
                case "FindItem":
                    EwsFolder folder = FindFolder(ParentId(operation));
                    // ItemShape, Restriction, SortOrder and QueryString are ignored: all contacts
                    // come first, then all groups, each in the full form ContactXml or GroupXml
                    // builds, whereas EWS filters, sorts and shapes the items it finds.
                    var items = folder.Contacts.Select(ContactXml).Concat(folder.Groups.Select(GroupXml)).ToList();
                    message = Success(name, Page(operation.Element(M + "IndexedPageItemView"), items, "Items", item => item));
                    break;
                case "GetItem":
                    // Only the first ItemId is read, and ItemShape is ignored, whereas EWS answers
                    // each requested id with its own response message carrying the properties the
                    // shape asks for.
                    string itemId = (string)operation.Element(M + "ItemIds").Element(T + "ItemId").Attribute("Id");
                    XElement found = Folders.SelectMany(f => f.Contacts.Where(c => c.Id == itemId).Select(ContactXml)
                        .Concat(f.Groups.Where(g => g.Id == itemId).Select(GroupXml))).FirstOrDefault();
                    message = found == null ? Error(name, "ErrorItemNotFound", "The specified object was not found in the store.")
                        : Success(name, new XElement(M + "Items", found));
                    break;
                case "ExpandDL":
                    string groupId = (string)operation.Element(M + "Mailbox").Element(T + "ItemId").Attribute("Id");
                    EwsGroup group = Folders.SelectMany(f => f.Groups).FirstOrDefault(g => g.Id == groupId);
                    message = group == null ? Error(name, "ErrorNameResolutionNoResults", "No results were found.")
                        : Success(name, new XElement(M + "DLExpansion", new XAttribute("TotalItemsInView", group.MemberIds.Length),
                            new XAttribute("IncludesLastItemInRange", "true"), Members(group)));
                    break;
                default:
                    throw new InvalidOperationException("The request is invalid: " + name);
            }
            return new XElement(M + name + "Response", new XElement(M + "ResponseMessages", message));
        }

        static string ParentId(XElement operation)
        {
            return (string)operation.Element(M + "ParentFolderIds").Elements().First().Attribute("Id");
        }

        EwsFolder FindFolder(string id)
        {
            EwsFolder folder = Folders.FirstOrDefault(f => f.Id == id);
            if (folder == null)
                throw new InvalidOperationException("The specified folder could not be found in the store.");
            return folder;
        }

        IEnumerable<EwsFolder> Descendants(EwsFolder parent, bool deep)
        {
            foreach (EwsFolder child in Folders.Where(f => f.ParentId == parent.Id))
            {
                yield return child;
                if (deep)
                    foreach (EwsFolder grandChild in Descendants(child, true))
                        yield return grandChild;
            }
        }

        static XElement Page<TSource>(XElement view, List<TSource> all, string listName, Func<TSource, XElement> toXml)
        {
            // BasePoint is ignored, so Offset always counts from the start, whereas EWS counts
            // from the end of the list when BasePoint is End; MaxEntriesReturned is optional in
            // EWS, but a view without it throws here and ends in a SOAP fault.
            int offset = (int)view.Attribute("Offset"), max = (int)view.Attribute("MaxEntriesReturned");
            var page = all.Skip(offset).Take(max).ToList();
            return new XElement(M + "RootFolder", new XAttribute("IndexedPagingOffset", offset + page.Count),
                new XAttribute("TotalItemsInView", all.Count), new XAttribute("IncludesLastItemInRange", offset + page.Count >= all.Count ? "true" : "false"),
                new XElement(T + listName, page.Select(toXml)));
        }

        static XElement FolderXml(EwsFolder folder)
        {
            return new XElement(T + "ContactsFolder", new XElement(T + "FolderId", new XAttribute("Id", folder.Id)), new XElement(T + "DisplayName", folder.DisplayName));
        }

        static XElement ContactXml(EwsContact contact)
        {
            return new XElement(T + "Contact",
                new XElement(T + "ItemId", new XAttribute("Id", contact.Id)),
                new XElement(T + "DisplayName", (contact.GivenName + " " + contact.Surname).Trim()),
                new XElement(T + "GivenName", contact.GivenName),
                new XElement(T + "CompanyName", contact.CompanyName),
                new XElement(T + "EmailAddresses", contact.Emails.Select((email, i) =>
                    new XElement(T + "Entry", new XAttribute("Key", "EmailAddress" + (i + 1)), email))),
                new XElement(T + "PhysicalAddresses", contact.City == null ? null :
                    new XElement(T + "Entry", new XAttribute("Key", "Business"), new XElement(T + "City", contact.City))),
                new XElement(T + "PhoneNumbers", contact.BusinessPhone == null ? null :
                    new XElement(T + "Entry", new XAttribute("Key", "BusinessPhone"), contact.BusinessPhone)),
                new XElement(T + "Surname", contact.Surname));
        }

        XElement GroupXml(EwsGroup group)
        {
            return new XElement(T + "DistributionList",
                new XElement(T + "ItemId", new XAttribute("Id", group.Id)),
                new XElement(T + "DisplayName", group.DisplayName),
                new XElement(T + "Members", Members(group).Select(mailbox => new XElement(T + "Member", mailbox, new XElement(T + "Status", "Normal")))));
        }

        IEnumerable<XElement> Members(EwsGroup group)
        {
            foreach (string id in group.MemberIds)
            {
                EwsContact contact = Folders.SelectMany(f => f.Contacts).FirstOrDefault(c => c.Id == id);
                EwsGroup inner = Folders.SelectMany(f => f.Groups).FirstOrDefault(g => g.Id == id);
                yield return new XElement(T + "Mailbox",
                    new XElement(T + "Name", contact != null ? (contact.GivenName + " " + contact.Surname).Trim() : inner.DisplayName),
                    new XElement(T + "EmailAddress", contact != null ? contact.Emails.FirstOrDefault() : null),
                    new XElement(T + "RoutingType", "SMTP"),
                    new XElement(T + "MailboxType", contact != null ? "Contact" : "PrivateDL"),
                    new XElement(T + "ItemId", new XAttribute("Id", id)));
            }
        }

        static XElement Success(string operation, XElement content)
        {
            return new XElement(M + operation + "ResponseMessage", new XAttribute("ResponseClass", "Success"), new XElement(M + "ResponseCode", "NoError"), content);
        }

        static XElement Error(string operation, string code, string text)
        {
            return new XElement(M + operation + "ResponseMessage", new XAttribute("ResponseClass", "Error"),
                new XElement(M + "MessageText", text), new XElement(M + "ResponseCode", code));
        }

        static XElement Envelope(XElement body)
        {
            return new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", body));
        }

        static void Reply(HttpListenerContext context, int status, XElement answer)
        {
            context.Response.StatusCode = status;
            byte[] data = answer == null ? new byte[0] : Encoding.UTF8.GetBytes(answer.ToString(SaveOptions.DisableFormatting));
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
    }
}
