/*
 * Wraps two Facebook calls. GetUser fetches the user's id, name and email through the OAuth2
 * service's request and parses the JSON with one shared serializer. SASL and Chanllenge supply the
 * XMPP authentication steps for the X-FACEBOOK-PLATFORM mechanism: SASL opens it, and Chanllenge
 * answers each base64 challenge from the server.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.Serialization.Json;
using IMService.OAuth2;
using IMService.XML;
using SecureStringOperations;

namespace IMService.Facebook
{
    static class FacebookAPI
    {
        private const string UserInfoURL = "https://graph.facebook.com/me?fields=id,name,email";

        private static readonly DataContractJsonSerializer UserSerializer = new DataContractJsonSerializer(typeof(User));

        public static Task<User> GetUser(OAuth2Service oauth)
        {
            return Task.Factory.StartNewTCS<User>(tcs =>
            {
                var req = oauth.CreateHttp(UserInfoURL);
                req.ContinueWithExceptionHandlerTCS(tcs, (req_) =>
                {
                    var response = req_.GetJsonResponse<User>(UserSerializer);
                    response.CompleteWithExceptionHandlerTCS(tcs, HandleException);
                }, HandleException);
            });
        }

        /// <summary>
        /// Unwraps the AggregateException so the returned task faults with the original exceptions
        /// rather than a nested aggregate.
        /// </summary>
        private static void HandleException<T>(TaskCompletionSource<T> tcs, AggregateException exception)
        {
            tcs.TrySetException(exception.InnerExceptions);
        }

        public static string SASL
        {
            get
            {
                return "<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='X-FACEBOOK-PLATFORM'/>";
            }
        }

        public static string Chanllenge(Element element, OAuth2Config oauth2Config, string accessToken)
        {
            byte[] bytes = Convert.FromBase64String(element.Value);
            var queryData = System.Uri.UnescapeDataString(System.Text.Encoding.UTF8.GetString(bytes)).GetQueryData();

            string method = queryData["method"];
            string nonce = queryData["nonce"];
            string response = String.Format("method={0}&api_key={1}&access_token={2}&call_id=0&v=1.0&nonce={3}",
                method, oauth2Config.clientId, accessToken, nonce);
            byte[] responseBytes = System.Text.Encoding.UTF8.GetBytes(response);

            System.Text.StringBuilder responseXml = new System.Text.StringBuilder();
            responseXml.Append("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>");
            responseXml.Append(Convert.ToBase64String(responseBytes, 0, responseBytes.Length));
            responseXml.Append("</response>");
            return responseXml.ToString();
        }

    }
}
