// Stands in for the Exchange Web Services client library's ExchangeService: autodiscovery of the
// EWS endpoint (POX autodiscover over HTTPS at the address's domain, or at the base address the
// RECIPIENTS_EXCHANGE_AUTODISCOVER_URL setting names) and the SOAP calls the contacts source makes
// (GetFolder, FindFolder, FindItem, GetItem, ExpandDL), with the user's credentials and the
// response-header tracing the source reads to classify failures.
using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion
    {
        /// <summary>
        /// Only this version is defined here, unlike the real enum, which also names later server
        /// versions.
        /// </summary>
        Exchange2007_SP1,
    }

    [Flags]
    public enum TraceFlags : long
    {
        None = 0,
        EwsRequest = 1,
        EwsResponse = 2,
        EwsResponseHttpHeaders = 4,
        AutodiscoverRequest = 8,
        AutodiscoverResponse = 16,
        AutodiscoverResponseHttpHeaders = 32,
        All = 63,
    }

    public interface ITraceListener
    {
        void Trace(string traceType, string traceMessage);
    }

    public class ServiceRequestException : Exception
    {
        public ServiceRequestException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class ServiceResponseException : Exception
    {
        public ServiceResponseException(string message, string errorCode) : base(message) { ErrorCode = errorCode; }
        /// <summary>
        /// ErrorCode here is the ResponseCode text, whereas the real exception gives a ServiceError
        /// value.
        /// </summary>
        public string ErrorCode { get; private set; }
    }

    public class AutodiscoverLocalException : Exception
    {
        public AutodiscoverLocalException(string message) : base(message) { }
    }

    public class ExchangeService
    {
        internal static readonly XNamespace T = "http://schemas.microsoft.com/exchange/services/2006/types";
        internal static readonly XNamespace M = "http://schemas.microsoft.com/exchange/services/2006/messages";
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        const string AutodiscoverSetting = "RECIPIENTS_EXCHANGE_AUTODISCOVER_URL";

        public ExchangeService(ExchangeVersion requestedServerVersion)
        {
            RequestedServerVersion = requestedServerVersion;
        }

        public ExchangeVersion RequestedServerVersion { get; private set; }
        /// <summary>
        /// Takes any ICredentials here; the real property is of type ExchangeCredentials.
        /// </summary>
        public ICredentials Credentials { get; set; }
        public Uri Url { get; set; }
        public ITraceListener TraceListener { get; set; }
        public TraceFlags TraceFlags { get; set; }
        public bool TraceEnabled { get; set; }

        /// <summary>
        /// Finds the EWS endpoint of the mailbox and sets Url: asks the autodiscover service at the
        /// address's domain, then at autodiscover.domain.
        /// </summary>
        public void AutodiscoverUrl(string emailAddress)
        {
            int at = emailAddress == null ? -1 : emailAddress.IndexOf('@');
            if (at <= 0 || at == emailAddress.Length - 1)
                throw new FormatException("The e-mail address is formed incorrectly.");
            string domain = emailAddress.Substring(at + 1);
            // Only these two POX addresses are tried, and a redirect answer is not followed; the
            // real method also looks up an Active Directory SCP and a DNS SRV record.
            foreach (string candidate in new[] { "https://" + domain + "/autodiscover/autodiscover.xml", "https://autodiscover." + domain + "/autodiscover/autodiscover.xml" })
            {
                try
                {
                    var request = new XElement((XNamespace)"http://schemas.microsoft.com/exchange/autodiscover/outlook/requestschema/2006" + "Autodiscover",
                        new XElement((XNamespace)"http://schemas.microsoft.com/exchange/autodiscover/outlook/requestschema/2006" + "Request",
                            new XElement((XNamespace)"http://schemas.microsoft.com/exchange/autodiscover/outlook/requestschema/2006" + "EMailAddress", emailAddress),
                            new XElement((XNamespace)"http://schemas.microsoft.com/exchange/autodiscover/outlook/requestschema/2006" + "AcceptableResponseSchema",
                                "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")));
                    XDocument response = Post(new Uri(MapAutodiscover(candidate)), request, TraceFlags.AutodiscoverResponseHttpHeaders);
                    string ewsUrl = response.Descendants().Where(e => e.Name.LocalName == "Protocol")
                        .Where(p => p.Elements().Any(e => e.Name.LocalName == "Type" && (e.Value == "EXCH" || e.Value == "EXPR")))
                        .SelectMany(p => p.Elements().Where(e => e.Name.LocalName == "EwsUrl")).Select(e => e.Value).FirstOrDefault();
                    if (!string.IsNullOrEmpty(ewsUrl))
                    {
                        Url = new Uri(ewsUrl);
                        return;
                    }
                }
                catch (WebException)
                {
                }
                catch (XmlException)
                {
                }
            }
            throw new AutodiscoverLocalException("The Autodiscover service couldn't be located.");
        }

        /// <summary>
        /// Expands a contact group (private distribution list) into its members.
        /// </summary>
        public ExpandGroupResults ExpandGroup(ItemId groupId)
        {
            XElement message = Call(new XElement(M + "ExpandDL", new XElement(M + "Mailbox", groupId.ToXml("ItemId"))));
            var results = new ExpandGroupResults();
            foreach (XElement mailbox in message.Elements(M + "DLExpansion").Elements(T + "Mailbox"))
                results.Members.Add(EmailAddress.FromMailbox(mailbox));
            return results;
        }

        static string MapAutodiscover(string url)
        {
            string baseAddress = Environment.GetEnvironmentVariable(AutodiscoverSetting);
            if (string.IsNullOrEmpty(baseAddress))
                baseAddress = ConfigurationManager.AppSettings[AutodiscoverSetting];
            return string.IsNullOrEmpty(baseAddress) ? url : baseAddress.TrimEnd('/') + new Uri(url).PathAndQuery;
        }

        /// <summary>
        /// Sends one EWS operation and returns its response message; an error answer throws
        /// ServiceResponseException, a failed HTTP exchange ServiceRequestException.
        /// </summary>
        internal XElement Call(XElement operation)
        {
            var envelope = new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", Soap), new XAttribute(XNamespace.Xmlns + "t", T), new XAttribute(XNamespace.Xmlns + "m", M),
                new XElement(Soap + "Header", new XElement(T + "RequestServerVersion", new XAttribute("Version", RequestedServerVersion.ToString()))),
                new XElement(Soap + "Body", operation));
            XDocument response;
            try
            {
                response = Post(Url, envelope, TraceFlags.EwsResponseHttpHeaders);
            }
            catch (WebException exception)
            {
                throw new ServiceRequestException("The request failed. " + exception.Message, exception);
            }
            XElement message = response.Descendants(M + "ResponseMessages").Elements().FirstOrDefault();
            if (message == null)
                throw new ServiceRequestException("The request failed. The response has no response message.", null);
            if ((string)message.Attribute("ResponseClass") == "Error")
                throw new ServiceResponseException((string)message.Element(M + "MessageText"), (string)message.Element(M + "ResponseCode"));
            return message;
        }

        XDocument Post(Uri url, XElement body, TraceFlags headersTrace)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Accept = "text/xml";
            request.Credentials = Credentials;
            byte[] data = Encoding.UTF8.GetBytes(body.ToString(SaveOptions.DisableFormatting));
            request.ContentLength = data.Length;
            using (Stream stream = request.GetRequestStream())
                stream.Write(data, 0, data.Length);
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    TraceHeaders(headersTrace, response);
                    using (Stream stream = response.GetResponseStream())
                        return XDocument.Load(stream);
                }
            }
            catch (WebException exception)
            {
                var response = exception.Response as HttpWebResponse;
                if (response != null)
                    TraceHeaders(headersTrace, response);
                throw;
            }
        }

        /// <summary>
        /// Only response headers are ever traced here. The request and response bodies named by
        /// EwsRequest, EwsResponse, AutodiscoverRequest and AutodiscoverResponse produce no trace,
        /// unlike in the real service.
        /// </summary>
        void TraceHeaders(TraceFlags flag, HttpWebResponse response)
        {
            if (!TraceEnabled || TraceListener == null || (TraceFlags & flag) == 0)
                return;
            var text = new StringBuilder();
            text.AppendFormat("HTTP/{0} {1} {2}\r\n", response.ProtocolVersion, (int)response.StatusCode, response.StatusDescription);
            foreach (string name in response.Headers.AllKeys)
                text.AppendFormat("{0}: {1}\r\n", name, response.Headers[name]);
            TraceListener.Trace(flag.ToString(), text.ToString());
        }
    }

    public class ExpandGroupResults
    {
        public ExpandGroupResults()
        {
            Members = new Collection<EmailAddress>();
        }

        public Collection<EmailAddress> Members { get; private set; }
    }
}
