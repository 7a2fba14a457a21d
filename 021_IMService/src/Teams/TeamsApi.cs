/*
 * Calls the Microsoft Graph REST API to read the signed-in user, the user's joined teams, a team's
 * channels, the user's chats and a conversation's members, and to post an HTML message to a chat
 * or channel. Each public method returns a task completed through a TaskCompletionSource. It
 * builds a URL from the versioned root, gets an authorized request from the OAuth2 service or
 * TeamsService, and parses the JSON reply with a shared static serializer. Lists arrive inside a
 * "value" wrapper, which is unwrapped so only the array becomes the result. Failures along the
 * chain go to HandleException, which turns web and I/O errors into the program's Cloud exception
 * types before failing the task.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using SecureStringOperations;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace IMService.Teams
{
    class TeamsAPI
    {
        private const string Version = "v1.0";
        /// <summary>
        /// The {0} slot is always filled with Version, so every request starts with the same
        /// versioned root followed by a resource path such as "me/joinedTeams".
        /// </summary>
        private const string RootURL = "https://graph.microsoft.com/{0}/";

        /// <summary>
        /// Serializers are built once and shared by all calls; each one is bound to a single
        /// response type declared below.
        /// </summary>
        private static readonly DataContractJsonSerializer UserSerializer = new DataContractJsonSerializer(typeof(User));
        private static readonly DataContractJsonSerializer TeamsSerializer = new DataContractJsonSerializer(typeof(Teams));
        private static readonly DataContractJsonSerializer ChannelsSerializer = new DataContractJsonSerializer(typeof(Channels));
        private static readonly DataContractJsonSerializer ChatsSerializer = new DataContractJsonSerializer(typeof(Chats));
        private static readonly DataContractJsonSerializer ConversationMembersSerializer = new DataContractJsonSerializer(typeof(ConversationMembers));
        private static readonly System.Web.Script.Serialization.JavaScriptSerializer javaScriptSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
        private static readonly DataContractJsonSerializer ErrorSerializer = new DataContractJsonSerializer(typeof(Error));

        public static Task<User> GetUser(OAuth2.OAuth2Service oauth)
        {
            // The reply body maps straight onto User, so the parsed object is handed on with
            // HandleException as its failure path and no wrapper is unwrapped.
            return Task<User>.Factory.StartNewTCS((tcs) =>
            {
                var url = string.Format(RootURL, Version) + "me";
                oauth.CreateHttp(url)
                    .ContinueWithExceptionHandlerTCS(tcs, (req) =>
                        req.GetJsonResponse<User>(UserSerializer).CompleteWithExceptionHandlerTCS(tcs, HandleException)
                    , (tcs2, exception) => HandleException(tcs2, exception));
            });
        }

        public static Task<Team[]> GetTeams(OAuth2.OAuth2Service oauth)
        {
            return Task<Team[]>.Factory.StartNewTCS((tcs) =>
            {
                var url = string.Format(RootURL, Version) + "me/joinedTeams";
                // The inner failure callback belongs to the JSON read and the outer one to
                // creating the request, so both stages end in HandleException.
                oauth.CreateHttp(url)
                    .ContinueWithExceptionHandlerTCS(tcs, (req) =>
                        req.GetJsonResponse<Teams>(TeamsSerializer)
                            .CompleteWithExceptionHandlerTCS(tcs, (teams) => tcs.TrySetResult(teams.teams)
                                , (tcs2, exception) => HandleException(tcs2, exception))
                        , (tcs2, exception) => HandleException(tcs2, exception));
            });
        }

        public static Task<Channel[]> GetChannels(OAuth2.OAuth2Service oauth, string teamId)
        {
            return Task<Channel[]>.Factory.StartNewTCS((tcs) =>
            {
                // teamId is pasted into the path as given, with no escaping.
                var url = string.Format(RootURL, Version) + "teams/" + teamId + "/channels";
                oauth.CreateHttp(url)
                    .ContinueWithExceptionHandlerTCS(tcs, (req) =>
                        req.GetJsonResponse<Channels>(ChannelsSerializer)
                            .CompleteWithExceptionHandlerTCS(tcs, (channels) => tcs.TrySetResult(channels.channels)
                                , (tcs2, exception) => HandleException(tcs2, exception))
                        , (tcs2, exception) => HandleException(tcs2, exception));
            });
        }

        public static Task<Chat[]> GetChats(OAuth2.OAuth2Service oauth)
        {
            return Task<Chat[]>.Factory.StartNewTCS((tcs) =>
            {
                var url = string.Format(RootURL, Version) + "me/chats";
                oauth.CreateHttp(url)
                    .ContinueWithExceptionHandlerTCS(tcs, (req) =>
                        req.GetJsonResponse<Chats>(ChatsSerializer)
                            .CompleteWithExceptionHandlerTCS(tcs, (chats) => tcs.TrySetResult(chats.chats)
                                , (tcs2, exception) => HandleException(tcs2, exception))
                        , (tcs2, exception) => HandleException(tcs2, exception));
            });
        }
        
        public static Task<ConversationMember[]> GetConversationMembers(OAuth2.OAuth2Service oauth, string type, string id)
        {
            return Task<ConversationMember[]>.Factory.StartNewTCS((tcs) =>
            {
                // type is used as a path segment: type "chats" and id "X" give the root followed
                // by "chats/X/members".
                var url = string.Format(RootURL, Version) + type + "/" + id + "/members";
                oauth.CreateHttp(url)
                    .ContinueWithExceptionHandlerTCS(tcs, (req) =>
                        req.GetJsonResponse<ConversationMembers>(ConversationMembersSerializer)
                            .CompleteWithExceptionHandlerTCS(tcs, (conversationMembers) => tcs.TrySetResult(conversationMembers.conversationMembers)
                                , (tcs2, exception) => HandleException(tcs2, exception))
                        , (tcs2, exception) => HandleException(tcs2, exception));
            });
        }
        
        public static Task SendMessage(TeamsService service, string id, string message)
        {
            return Task.Factory.StartNewTCS((TaskCompletionSource<VoidTaskResult> tcs) =>
            {
                // Example: "Read|x?a=1&b=2" splits into "Read" and "x?a=1&b=2", and the last piece
                // is taken as the URL.
                var parts = message.Split(new string[]{ "|" }, StringSplitOptions.RemoveEmptyEntries);
                var url = parts[parts.Length - 1];
                var encodedUrl = WebUtility.HtmlEncode(url);
                // The same encoded URL is used as both the href and the visible text, so "a&b"
                // appears as "a&amp;b" in both places.
                var link = string.Format("<a href=\"{0}\">{1}</a>", encodedUrl, encodedUrl);
                // Continuing the example, the text before the URL is "Read|", so the pipe stays in
                // the visible text and the result is "Read|" followed by the link; that prefix is
                // HTML-encoded separately from the link.
                var textWithLink = WebUtility.HtmlEncode(message.Substring(0, message.IndexOf(url))) + link;

                // Produces {"body":{"content":...,"contentType":"html"}}, so Graph renders the
                // anchor tag instead of showing it as text.
                var requestBody = JsonConvert.SerializeObject(new { body = new { content = textWithLink, contentType = "html" } });
                var serviceURL = string.Empty;
                if (id.Contains("<=>")) // This is a teams channel.
                {
                    // TeamsChannel builds ids as teamId<=>channelId, so "T1<=>C1" becomes the path
                    // teams/T1/channels/C1/messages.
                    var ids = id.Split(new string[] { "<=>" }, StringSplitOptions.RemoveEmptyEntries);
                    if (ids.Length == 2)
                    {
                        serviceURL = string.Format(RootURL, Version) + "teams/" + ids[0] + "/channels/" + ids[1] + "/messages";
                    }
                }
                else // This is a teams chat.
                {
                    serviceURL = string.Format(RootURL, Version) + "chats/" + id + "/messages";
                }

                // Method and content type are set before the body is written. The reply text is
                // read only to learn that the post finished, and the cast to Task drops its
                // content.
                service.CreateHttp(serviceURL)
                    .ContinueWithExceptionHandlerTCS(tcs, (req) =>
                    {
                        req.Method = "POST";
                        req.ContentType = "application/json";
                        req.SetStringBody(requestBody)
                            .ContinueWithExceptionHandlerTCS(tcs, () =>
                                ((Task)req.GetStringResponse()).CompleteWithExceptionHandlerTCS(tcs, HandleException)
                            , (tcs2, exception) => HandleException(tcs2, exception));
                    }
                    , (tcs2, exception) => HandleException(tcs2, exception));
            });
        }

        /// <summary>
        /// Only the first inner exception of the AggregateException is inspected, and every branch
        /// ends by failing tcs with the mapped exception.
        /// </summary>
        private static void HandleException<T>(TaskCompletionSource<T> tcs, AggregateException exception)
        {
            // Check to see if it is a web exception.
            if (exception.InnerException is WebException webException)
            {
                // A WebException that carries an HTTP response means the server answered with an
                // error status.
                if (webException.Response is HttpWebResponse response)
                {
                    // The web server didn't like something about the service call.
                    if (response.StatusCode == HttpStatusCode.BadGateway)
                    {
                        ((IDisposable)response).Dispose();
                        // The response is disposed here because its body is never read on this
                        // path.
                        tcs.TrySetException(new CloudNoNetworkConnnectionException(webException));
                        return;
                    }
                    
                    // The error body is parsed as a Graph Error. If parsing does not finish
                    // successfully, the else branch fails the task with the original WebException.
                    // ExecuteSynchronously runs this step on the thread that finished the read.
                    response.GetJsonResponse<Error>(ErrorSerializer).IgnoreExceptions().ContinueWith((task) =>
                    {
                        if (task.Status == TaskStatus.RanToCompletion)
                        {
                            var error = task.Result;
                            tcs.TrySetException(HandleExceptionError(error, webException));
                        }
                        else
                        {
                            tcs.TrySetException(webException);
                        }
                    }, System.Threading.CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
                }
                else
                {
                    // With no HTTP response the failure happened in transport, so the
                    // WebExceptionStatus decides the exception type.
                    tcs.TrySetException(HandleWebExceptionStatus(webException.Status, webException));
                }
            }
            else
            {
                // Non-web failures such as stream errors go through HandleOtherException.
                tcs.TrySetException(HandleOtherException(exception.InnerException));
            }
        }

        /// <summary>
        /// Example: code "ErrorInvalidUser" becomes a permissions exception; any other code, such
        /// as "Forbidden", becomes CloudUnknownException carrying the server's message and code.
        /// </summary>
        private static Exception HandleExceptionError(Error error, WebException webException)
        {
            if (error.errorDetails.code == "ErrorInvalidUser")
            {
                return new CloudOffice365LackPermissionsException();
            }

            return new CloudUnknownException(error.errorDetails.message, error.errorDetails.code, webException);
        }
        
        private static Exception HandleWebExceptionStatus(WebExceptionStatus status, WebException webException)
        {
            if (status == WebExceptionStatus.ConnectFailure)
            {
                return new CloudConnectFailureException(webException);
            }
            else if (status == WebExceptionStatus.NameResolutionFailure)
            {
                return new CloudNoNetworkConnnectionException(webException);
            }
            else if (status == WebExceptionStatus.KeepAliveFailure)
            {
                return new CloudKeepAliveFailureException(webException);
            }
            // Statuses other than the three above are returned unchanged as the original
            // WebException.
            return webException;
        }

        private static Exception HandleOtherException(Exception exception)
        {
            if (exception is IOException ioException)
            {
                // An IOException during the call is reported as a closed connection; every other
                // exception passes through unchanged.
                return new CloudConnectionClosedException(ioException);
            }
            return exception;
        }
    }

    /// <summary>
    /// Matches the Graph error body {"error":{"code":...,"message":...}}; HandleExceptionError
    /// reads both fields.
    /// </summary>
    [DataContract]
    class Error
    {
        [DataMember(Name = "error")]
        public ErrorDetails errorDetails;
    }

    [DataContract]
    class ErrorDetails
    {
        [DataMember(Name = "code")]
        public string code;
        [DataMember(Name = "message")]
        public string message;
    }

    [DataContract]
    class User
    {
        [DataMember(Name = "displayName")]
        public string displayName;
        [DataMember(Name = "mail")]
        public string mail;
        [DataMember(Name = "id")]
        public string id;
    }

    [DataContract]
    class Channel
    {
        [DataMember(Name = "description")]
        public string description;
        [DataMember(Name = "displayName")]
        public string displayName;
        [DataMember(Name = "id")]
        public string id;
        [DataMember(Name = "webUrl")]
        public string webUrl;
    }

    /// <summary>
    /// Graph list replies put their items in "value"; Teams, Chats and ConversationMembers follow
    /// the same one-field pattern, and the API methods return only the array.
    /// </summary>
    [DataContract]
    class Channels
    {
        [DataMember(Name = "value")]
        public Channel[] channels;
    }

    [DataContract]
    class Team
    {
        [DataMember(Name = "id")]
        public string id;
        [DataMember(Name = "displayName")]
        public string displayName;
    }

    [DataContract]
    class Teams
    {
        [DataMember(Name = "value")]
        public Team[] teams;
    }

    [DataContract]
    class Chat
    {
        [DataMember(Name = "id")]
        public string id;
        [DataMember(Name = "topic")]
        public string topic;
    }

    [DataContract]
    class Chats
    {
        [DataMember(Name = "value")]
        public Chat[] chats;
    }

    [DataContract]
    class ConversationMember
    {
        [DataMember(Name = "id")]
        public string id;
        [DataMember(Name = "displayName")]
        public string displayName;
    }

    /// <summary>
    /// Wrapper for the members list read by GetConversationMembers.
    /// </summary>
    [DataContract]
    class ConversationMembers
    {
        [DataMember(Name = "value")]
        public ConversationMember[] conversationMembers;
    }
}
