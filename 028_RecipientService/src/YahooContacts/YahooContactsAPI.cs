/*
 * Static request helpers for Yahoo: the OpenID userinfo profile as JSON, and the CardDAV address
 * book. The CardDAV methods form a discovery chain the caller must follow in order. The principal
 * comes from the root, the address-book home set from the principal, the book URLs from the home
 * set and the .vcf hrefs from each book. Last comes a REPORT multiget returning the vCard texts.
 * Each step's href is appended to CardDavEndPointURL to form the next request. Every CardDAV call
 * sends a PROPFIND or REPORT body with Depth 1, and then parses a MultiStatus reply. Failures in
 * either the body write or the response parse are unwrapped by HandleException into the returned
 * task.
 */
using RecipientService.CardDav;
using RecipientService.OAuth2;
using SecureStringOperations;
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace RecipientService.YahooContacts
{
    static class YahooContactsAPI
    {
        private static readonly string AccountInfoURL = ServiceEndpoints.Rebase("https://api.login.yahoo.com/openid/v1/userinfo");
        private static readonly string CardDavEndPointURL = ServiceEndpoints.Rebase("https://carddav.address.yahoo.com");

        private const string PropfindMethod = "PROPFIND";
        private const string ReportMethod = "REPORT";

        private const string XmlContentType = "application/xml";
        private const string QuavoTorUserAgent = "QuavoTor .Net/3.5";

        /// <summary>
        /// Created once and reused by every call, rather than built per request.
        /// </summary>
        private static readonly DataContractJsonSerializer YahooProfileSerializer = new DataContractJsonSerializer(typeof(YahooProfile));
        private static readonly XmlSerializer MultiStatusSerializer = new XmlSerializer(typeof(MultiStatus));

        /// <summary>
        /// Asks the root for the current user's principal; GetUserPrincipal reads the href of the
        /// first response.
        /// </summary>
        private const string PrincipalXmlString = @"<d:propfind xmlns:d=""DAV:"">
                                                        <d:prop>
                                                            <d:current-user-principal />
                                                        </d:prop>
                                                    </d:propfind>";

        /// <summary>
        /// Asks the principal for the CardDAV addressbook-home-set, the collection that holds the
        /// user's address books.
        /// </summary>
        private const string HomeSetXmlString = @"<d:propfind xmlns:d=""DAV:"" xmlns:c=""urn:ietf:params:xml:ns:carddav"">
                                                        <d:prop>
                                                            <c:addressbook-home-set />
                                                        </d:prop>
                                                    </d:propfind>";

        /// <summary>
        /// Requests resourcetype so GetAddressBookUrls can tell address-book collections from other
        /// children of the home set.
        /// </summary>
        private const string AddressBookXmlString = @"<d:propfind xmlns:d=""DAV:"">
                                                        <d:prop>
                                                            <d:resourcetype />
                                                        </d:prop>
                                                    </d:propfind>";

        /// <summary>
        /// The etag and content type are requested, but GetContactUrls decides by href alone,
        /// keeping those containing ".vcf".
        /// </summary>
        private const string ContactHrefXmlString = @"<d:propfind xmlns:d=""DAV:"" xmlns:c=""urn:ietf:params:xml:ns:carddav"">
                                                        <d:prop>
                                                            <d:getetag />
                                                            <d:getcontenttype />
                                                        </d:prop>
                                                    </d:propfind>";

        /// <summary>
        /// Used as a string.Format template: {0} receives the concatenated href elements. Any
        /// literal brace added to this XML would have to be doubled.
        /// </summary>
        private const string MultiGetXmlString =
            @"<c:addressbook-multiget xmlns:d=""DAV:"" xmlns:c=""urn:ietf:params:xml:ns:carddav"">
                                                        <d:prop>
                                                            <d:getetag />
                                                            <c:address-data />
                                                        </d:prop>
                                                        {0}
                                                    </c:addressbook-multiget>";

        private const string MultiGetHrefXmlString = @"<d:href>{0}</d:href>";

        public static Task<YahooProfile> GetAccountInfo(MelveRix accessToken)
        {
            // This overload signs the request with an explicit token instead of going through a
            // service, so it can query a token other than the service's own.
            HttpWebRequest req = OAuth2API.CreateHttp(new Uri(AccountInfoURL), accessToken);
            return Task<YahooProfile>.Factory.StartNewTCS(tcs => req.GetJsonResponse<YahooProfile>(YahooProfileSerializer).CompleteWithTCS(tcs));
        }

        public static Task<YahooProfile> GetAccountInfo(OAuth2Service oauth)
        {
            // Same profile request, but executed by the OAuth2Service that supplies the request
            // and its token.
            return oauth.HttpExecute<YahooProfile>(AccountInfoURL, (tcs, req) => req.GetJsonResponse<YahooProfile>(YahooProfileSerializer).CompleteWithTCS(tcs));
        }

        public static Task<string> GetUserPrincipal(YahooContactsService service, CancellationToken cancellation = default(CancellationToken))
        {
            string requestUrl = CardDavEndPointURL + "/";
            return service.HttpExecute<string>(requestUrl, (tcs, req) =>
            {
                req.Method = PropfindMethod;
                req.ContentType = XmlContentType;
                // Depth 1 limits the PROPFIND to the target and its direct children.
                req.Headers.Add("Depth", "1");
                req.UserAgent = QuavoTorUserAgent;
                req.ContentLength = PrincipalXmlString.Length;

                // The body is written first, and the response is read only in that write's
                // continuation. Reading earlier would send the request without its XML.
                req.SetStringBody(PrincipalXmlString, cancellation).ContinueWithExceptionHandlerTCS(tcs, () =>
                {
                    // Only the first multistatus response is consulted; its principal href is the
                    // relative path passed to GetAddressBookHomeSet.
                    req.GetXMLResponse<MultiStatus>(MultiStatusSerializer, cancellation).ContinueWithExceptionHandlerTCS(tcs, ms => tcs.TrySetResult(ms.responses[0].propStat.prop.principal.href), HandleException<string>);
                }, HandleException<string>);
            });
        }

        public static Task<string> GetAddressBookHomeSet(YahooContactsService service, string principalUrl, CancellationToken cancellation = default(CancellationToken))
        {
            // principalUrl is appended as-is, so it must be a server-relative path beginning with
            // "/".
            string requestUrl = CardDavEndPointURL + principalUrl;
            return service.HttpExecute<string>(requestUrl, (tcs, req) =>
            {
                req.Method = PropfindMethod;
                req.ContentType = XmlContentType;
                req.Headers.Add("Depth", "1");
                req.UserAgent = QuavoTorUserAgent;
                req.ContentLength = HomeSetXmlString.Length;

                req.SetStringBody(HomeSetXmlString, cancellation).ContinueWithExceptionHandlerTCS(tcs, () =>
                {
                    req.GetXMLResponse<MultiStatus>(MultiStatusSerializer, cancellation)
                    .ContinueWithExceptionHandlerTCS(tcs, ms => tcs.TrySetResult(ms.responses[0].propStat.prop.homeSet.href), HandleException<string>);
                }, HandleException<string>);
            });
        }

        public static Task<string[]> GetAddressBookUrls(YahooContactsService service, string homeSetUrl, CancellationToken cancellation = default(CancellationToken))
        {
            string requestUrl = CardDavEndPointURL + homeSetUrl;
            return service.HttpExecute<string[]>(requestUrl, (tcs, req) =>
            {
                req.Method = PropfindMethod;
                req.ContentType = XmlContentType;
                req.Headers.Add("Depth", "1");
                req.UserAgent = QuavoTorUserAgent;
                req.ContentLength = AddressBookXmlString.Length;

                req.SetStringBody(AddressBookXmlString, cancellation).ContinueWithExceptionHandlerTCS(tcs, () =>
                {
                    req.GetXMLResponse<MultiStatus>(MultiStatusSerializer, cancellation).ContinueWithExceptionHandlerTCS(tcs, ms =>
                        {
                            List<string> urls = new List<string>();
                            foreach (var response in ms.responses)
                                if (response.propStat.prop.resourceType.book != null) urls.Add(response.href);
                            tcs.TrySetResult(urls.ToArray());
                        }, HandleException<string[]>);
                }, HandleException<string[]>);
            });
        }

        public static Task<string[]> GetContactUrls(YahooContactsService service, string bookUrl, CancellationToken cancellation = default(CancellationToken))
        {
            string requestUrl = CardDavEndPointURL + bookUrl;
            return service.HttpExecute<string[]>(requestUrl, (tcs, req) =>
            {
                req.Method = PropfindMethod;
                req.ContentType = XmlContentType;
                req.Headers.Add("Depth", "1");
                req.UserAgent = QuavoTorUserAgent;
                req.ContentLength = ContactHrefXmlString.Length;

                req.SetStringBody(ContactHrefXmlString, cancellation).ContinueWithExceptionHandlerTCS(tcs, () =>
                {
                    req.GetXMLResponse<MultiStatus>(MultiStatusSerializer, cancellation).ContinueWithExceptionHandlerTCS(tcs, ms =>
                    {
                        List<string> urls = new List<string>();
                        foreach (var response in ms.responses)
                            if (response.href.ToLower().Contains(".vcf")) urls.Add(response.href);
                        tcs.TrySetResult(urls.ToArray());
                    }, HandleException<string[]>);
                }, HandleException<string[]>);
            });
        }

        public static Task<string[]> GetVCards(YahooContactsService service, string bookUrl, string[] contactUrls, CancellationToken cancellation = default(CancellationToken))
        {
            // The REPORT is sent to the book, and the wanted cards are named in the body rather
            // than in the URL.
            string requestUrl = CardDavEndPointURL + bookUrl;
            return service.HttpExecute<string[]>(requestUrl, (tcs, req) =>
            {
                // Built before ContentLength is set, because the length depends on the number of
                // hrefs.
                string multiGetXML = BuildMultiGetXmlString(contactUrls);

                req.Method = ReportMethod;
                req.ContentType = XmlContentType;
                req.Headers.Add("Depth", "1");
                req.UserAgent = QuavoTorUserAgent;
                req.ContentLength = multiGetXML.Length;

                req.SetStringBody(multiGetXML, cancellation).ContinueWithExceptionHandlerTCS(tcs, () =>
                {
                    req.GetXMLResponse<MultiStatus>(MultiStatusSerializer, cancellation).ContinueWithExceptionHandlerTCS(tcs, ms =>
                    {
                        List<string> vcards = new List<string>();
                        foreach (var response in ms.responses)
                            vcards.Add(response.propStat.prop.data);
                        tcs.TrySetResult(vcards.ToArray());
                    }, HandleException<string[]>);
                }, HandleException<string[]>);
            });
        }

        /// <summary>
        /// Concatenates one href element per URL. For example, {"/a.vcf","/b.vcf"} gives
        /// "&lt;d:href&gt;/a.vcf&lt;/d:href&gt;&lt;d:href&gt;/b.vcf&lt;/d:href&gt;" inside the
        /// multiget. An empty array yields a multiget with no hrefs.
        /// </summary>
        private static string BuildMultiGetXmlString(string[] contactUrls)
        {
            string hrefsXML = string.Empty;
            foreach (var url in contactUrls)
            {
                hrefsXML += string.Format(MultiGetHrefXmlString, url);
            }

            return string.Format(MultiGetXmlString, hrefsXML);
        }

        private static void HandleException<T>(TaskCompletionSource<T> tcs, AggregateException exception)
        {
            // Passes on the first inner exception so callers see the original error instead of an
            // AggregateException.
            tcs.TrySetException(exception.InnerException);
        }
    }
}
