/*
 * Wraps the Slack Web API calls the service needs: reading the signed-in account, listing users,
 * opening a direct-message conversation and posting a message. Each public method returns a task
 * built with StartNewTCS, and a chain of continuations finishes its completion source, so the
 * request, any form body write and the JSON read run in order without blocking. GET calls build a
 * query string through CreateHttpWebRequest and GetSlackUri. POST calls get a request from
 * CreateHttp and write a form-encoded body. Each chain passes HandleException as its failure
 * handler, which maps web and IO errors to Cloud* exception types.
 */
using IMService.OAuth2;
using System;
using System.Collections.Generic;
using System.Net;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.Serialization.Json;
using System.Web;
using System.IO;

namespace IMService.Slack
{
    /// <summary>
    /// APIs for Slack
    /// </summary>
    static class SlackAPI
    {
        // DataContractJsonSerializer: a static instance can be reused for performance, according to MSDN
        private static readonly DataContractJsonSerializer ContactsListSerializer =
            new DataContractJsonSerializer(typeof(ContactsList));
        private static readonly DataContractJsonSerializer AccountInfoListSerializer =
            new DataContractJsonSerializer(typeof(SlackAccountInfo));
        private static readonly DataContractJsonSerializer AuthTestResponseSerializer =
            new DataContractJsonSerializer(typeof(AuthTestResponse));
        private static readonly DataContractJsonSerializer AuthAccessResponseSerializer =
            new DataContractJsonSerializer(typeof(AuthAccessResponse));
        private static readonly DataContractJsonSerializer IMOpenResponseSerializer =
            new DataContractJsonSerializer(typeof(IMOpenResponse));
        private static readonly DataContractJsonSerializer PostMessageResponseSerializer =
            new DataContractJsonSerializer(typeof(PostMessageResponse));

        private const string APIBaseUrl = "https://slack.com/api/";
        private const string ContactsURL = "https://slack.com/api/users.list";
        private const string AuthTestURL = "https://slack.com/api/auth.test";
        private const string AccountInfoURL = "https://slack.com/api/users.info";
        private const string ConversationOpenURL = "https://slack.com/api/conversations.open";
        private const string PostMessageURL = "https://slack.com/api/chat.postMessage";

        /// <summary>
        /// Takes two round trips: auth.test supplies the user_id of the token's owner, and
        /// users.info is requested for that id only after that step succeeds. A failure in either
        /// step reaches the same completion source through HandleException, so the caller sees one
        /// faulted task.
        /// </summary>
        public static Task<SlackAccountInfo> GetAccountInfo(OAuth2Service oauth)
        {
            return Task<SlackAccountInfo>.Factory.StartNewTCS<SlackAccountInfo>(tcs =>
            {
                GetUserId(oauth).ContinueWithExceptionHandlerTCS<AuthTestResponse, SlackAccountInfo>(tcs,
                    authResponse =>
                    {
                        var scopes = GetDefaultScopes();
                        var parameters = new KeyValuePair<string, string>[]
                        {
                            new KeyValuePair<string, string>("scope", scopes),
                            new KeyValuePair<string, string>("user", authResponse.user_id)
                        };

                        var request = CreateHttpWebRequest(AccountInfoURL, oauth.AccessToken, parameters, requestMethod: "GET");
                        request.GetJsonResponse<SlackAccountInfo>(SlackAPI.AccountInfoListSerializer)
                            .CompleteWithExceptionHandlerTCS(tcs, HandleException);
                    },
                    HandleException);
            });
        }

        /// <summary>
        /// Calls auth.test with no query parameters, so GetSlackUri yields the URL followed by a
        /// bare '?'. The Bearer header alone identifies the account.
        /// </summary>
        private static Task<AuthTestResponse> GetUserId(OAuth2Service oauth)
        {
            return Task<AuthTestResponse>.Factory.StartNewTCS<AuthTestResponse>(tcs =>
            {
                var parameters = new KeyValuePair<string, string>[] { };
                var request = CreateHttpWebRequest(AuthTestURL, oauth.AccessToken, parameters, requestMethod: "GET");
                request.GetJsonResponse<AuthTestResponse>(SlackAPI.AuthTestResponseSerializer)
                    .CompleteWithExceptionHandlerTCS(tcs, HandleException);
            });
        }

        /// <summary>
        /// Posts message to channelId. The request object arrives asynchronously from
        /// service.CreateHttp, so headers and body are set inside its continuation. The task
        /// completes with no value once the reply is parsed and ok is true.
        /// </summary>
        public static Task SendMessage(SlackService service, string channelId, string message)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                service.CreateHttp(PostMessageURL)
                    .ContinueWithExceptionHandlerTCS(tcs, req =>
                    {
                        req.Method = "POST";
                        req.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";

                        var scopes = GetDefaultScopes();
                        // Escaping happens twice: Slack's markup characters first become entities,
                        // then Uri.EscapeDataString makes the result fit the form body, e.g. "a<b"
                        // becomes "a&lt;b" and then "a%26lt%3Bb".
                        var messageHTMLEncoded = GetHTMLEncodedString(message);
                        // The interpolated boolean is written as "True".
                        var body = $"scope={scopes}" +
                                   $"&channel={channelId}" +
                                   $"&text={Uri.EscapeDataString(messageHTMLEncoded)}" +
                                   $"&as_user={true}";

                        // A null AccessToken yields the header "Bearer " with no token, since
                        // concatenating null adds nothing.
                        req.Headers[HttpRequestHeader.Authorization] = "Bearer " + service.AccessToken?.ToString();
                        // The body must be fully written before the response is requested, so the
                        // response read is chained after SetStringBody. A refusal comes with a
                        // success status and ok false, and fails the task with its error code.
                        req.SetStringBody(body).ContinueWithExceptionHandlerTCS(tcs, () =>
                        {
                            req.GetJsonResponse<PostMessageResponse>(SlackAPI.PostMessageResponseSerializer)
                                .ContinueWithExceptionHandlerTCS(tcs, response =>
                                {
                                    if (!response.ok)
                                        throw new CloudUnknownException(response.error, response.error, null);
                                    tcs.TrySetResult();
                                }, HandleException);
                        }, HandleException);
                    }, HandleException);
            });
        }

        /// <summary>
        /// Opens a direct-message conversation with userId through conversations.open, using the
        /// same POST sequence as SendMessage. Unlike SendMessage, it hands the parsed
        /// IMOpenResponse to the caller without checking its ok flag.
        /// </summary>
        public static Task<IMOpenResponse> OpenDMChannel(OAuth2Service oauth, string userId)
        {
            return Task<IMOpenResponse>.Factory.StartNewTCS<IMOpenResponse>(tcs =>
            {
                oauth.CreateHttp(ConversationOpenURL)
                    .ContinueWithExceptionHandlerTCS(tcs, req =>
                    {
                        req.Method = "POST";
                        req.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";

                        var scopes = GetDefaultScopes();
                        var body = $"scope={scopes}" +
                                   $"&users={userId}" +
                                   $"&return_im={true}";

                        req.Headers[HttpRequestHeader.Authorization] = "Bearer " + oauth.AccessToken?.ToString();
                        req.SetStringBody(body).ContinueWithExceptionHandlerTCS(tcs, () =>
                        {
                            req.GetJsonResponse<IMOpenResponse>(SlackAPI.IMOpenResponseSerializer)
                                .CompleteWithExceptionHandlerTCS(tcs, HandleException);
                        }, HandleException);
                    }, HandleException);
            });
        }

        /// <summary>
        /// Fetches users.list in one request that sends only the scope parameter and no paging
        /// cursor. A reply with ok false faults the task with Slack's error string as both message
        /// and code.
        /// </summary>
        public static Task<ContactsList> GetContactsList(OAuth2Service oauth)
        {
            return Task<ContactsList>.Factory.StartNewTCS<ContactsList>(tcs =>
            {
                var scopes = GetDefaultScopes();
                var parameters = new KeyValuePair<string, string>[]
                    {
                            new KeyValuePair<string, string>("scope", scopes),
                    };

                var request = CreateHttpWebRequest(ContactsURL, oauth.AccessToken, parameters, requestMethod: "GET");
                request.GetJsonResponse<ContactsList>(SlackAPI.ContactsListSerializer)
                    .ContinueWithExceptionHandlerTCS(tcs, contacts =>
                    {
                        if (!contacts.ok)
                            throw new CloudUnknownException(contacts.error, contacts.error, null);
                        tcs.TrySetResult(contacts);
                    }, HandleException);
            });
        }

        /// <summary>
        /// One comma-separated list is the scope parameter of each API call here. SlackOAuth2 also
        /// splits it on commas to get its OAuth scopes, so editing it changes both.
        /// </summary>
        public static string GetDefaultScopes()
        {
            return "users:read,users.profile:read,users:read.email,im:write,chat:write";
        }

        /// <summary>
        /// Replaces '&amp;' first so the '&amp;' inside the entities added next is not escaped
        /// again; "a&lt;b&amp;c" gives "a&amp;lt;b&amp;amp;c". A null input returns null.
        /// </summary>
        private static string GetHTMLEncodedString(string s)
        {
            // https://api.slack.com/docs/formatting
            // < ->&lt;&gt;
            string str = s?.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
            return str;
        }

        /// <summary>
        /// Builds a request that carries the parameters as a query string and the token as a Bearer
        /// header. No body is written, so it suits GET calls.
        /// </summary>
        private static HttpWebRequest CreateHttpWebRequest(string urlBase, SecureStringOperations.MelveRix accessToken, KeyValuePair<string, string>[] parameters, string requestMethod = "GET")
        {
            var getOpenFileUrl = (HttpWebRequest)WebRequest.Create(GetSlackUri(urlBase, parameters));
            getOpenFileUrl.Headers[HttpRequestHeader.Authorization] = "Bearer " + accessToken.ToString();
            getOpenFileUrl.Method = requestMethod;
            return getOpenFileUrl;
        }

        private static Uri GetSlackUri(string urlBase, KeyValuePair<string, string>[] getUrlParameters)
        {
            var sb = new StringBuilder();

            foreach (var parameter in getUrlParameters)
            {
                // A pair with a null or empty value is dropped together with its key, so an empty
                // user id leaves out the user parameter.
                if (string.IsNullOrEmpty(parameter.Value))
                    continue;

                // Keys and values are escaped separately, so ("user", "U 1") becomes "user=U%201".
                var encodedParameter = $"{Uri.EscapeDataString(parameter.Key)}={Uri.EscapeDataString(parameter.Value)}";
                sb.AppendWithDelimiter(encodedParameter, '&');
            }

            // When no parameters remain, the URL ends in a bare '?'.
            return new Uri($"{urlBase}?{sb.ToString()}");
        }

        private static void AppendWithDelimiter(this StringBuilder sb, string s, char delim)
        {
            // The delimiter goes in only before the second and later items, so the query never
            // starts with '&'; "a=1" then "b=2" gives "a=1&b=2".
            if (sb.Length > 0)
                sb.Append(delim.ToString());
            sb.Append(s);
        }

        /// <summary>
        /// Classifies the first inner exception of a failed step and faults tcs with the result. A
        /// WebException with an HTTP reply is either a 502, reported as no network, or has its body
        /// parsed as an Error. A WebException without a reply is mapped by its status. Any other
        /// exception goes through HandleOtherException. TrySetException leaves a source that is
        /// already completed unchanged.
        /// </summary>
        private static void HandleException<T>(TaskCompletionSource<T> tcs, AggregateException exception)
        {
            var webException = exception.InnerException as WebException;
            if (webException != null)
            {
                var response = webException.Response as HttpWebResponse;
                if (response != null)
                {
                    // 502 Bad Gateway
                    if (response.StatusCode == HttpStatusCode.BadGateway)
                    {
                        // The 502 reply is disposed here because its body is never read.
                        response.Dispose();
                        tcs.TrySetException(new CloudNoNetworkConnnectionException(webException));
                        return;
                    }

                    // If parsing the body as Error does not run to completion, the continuation
                    // falls back to the original WebException. ExecuteSynchronously with the
                    // default scheduler runs that continuation on the thread that finished the
                    // parse rather than on an ambient scheduler.
                    response.GetJsonResponse<Error>(ErrorSerializer)
                        .IgnoreExceptions()
                        .ContinueWith(task =>
                            {
                                if (task.Status == TaskStatus.RanToCompletion)
                                {
                                    var e = task.Result;
                                    tcs.TrySetException(HandleExceptionError(e, webException));
                                }
                                else
                                    tcs.TrySetException(webException);
                            },
                            CancellationToken.None,
                            TaskContinuationOptions.ExecuteSynchronously,
                            TaskScheduler.Default);

                    // The continuation sets tcs later, so the method returns here without
                    // completing it.
                    return;
                }

                tcs.TrySetException(HandleWebExceptionStatus(webException.Status, webException));
                return;
            }

            tcs.TrySetException(HandleOtherException(exception.InnerException));
        }

        /// <summary>
        /// Parses the error bodies of failed HTTP replies in HandleException. It is shared in the
        /// same way as the serializers above.
        /// </summary>
        private static DataContractJsonSerializer ErrorSerializer = new DataContractJsonSerializer(typeof(Error));

        /// <summary>
        /// Only the code "ErrorInvalidUser" gets its own exception type. Any other code becomes a
        /// CloudUnknownException that keeps the message, the code and the original WebException.
        /// </summary>
        private static Exception HandleExceptionError(Error error, WebException webException)
        {
            if (error.errorDetails.code == "ErrorInvalidUser")
            {
                return new CloudOffice365LackPermissionsException();
            }

            return new CloudUnknownException(error.errorDetails.message, error.errorDetails.code, webException);
        }

        /// <summary>
        /// Maps three connection-level statuses to their Cloud* exceptions. Any other status, such
        /// as Timeout, returns the WebException unchanged.
        /// </summary>
        private static Exception HandleWebExceptionStatus(WebExceptionStatus status, WebException webException)
        {
            if (status == WebExceptionStatus.ConnectFailure)
                return new CloudConnectFailureException(webException);
            else if (status == WebExceptionStatus.NameResolutionFailure)
                return new CloudNoNetworkConnnectionException(webException);
            else if (status == WebExceptionStatus.KeepAliveFailure)
                return new CloudKeepAliveFailureException(webException);

            return webException;
        }

        /// <summary>
        /// An IOException becomes CloudConnectionClosedException; any other exception is returned
        /// as it is.
        /// </summary>
        private static Exception HandleOtherException(Exception exception)
        {
            var ioException = exception as IOException;
            if (ioException != null)
                return new CloudConnectionClosedException(ioException);

            return exception;
        }
    }
}
