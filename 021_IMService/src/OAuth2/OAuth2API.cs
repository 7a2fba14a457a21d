/*
 * Builds OAuth 2.0 authorization-code URLs, reads the code or error back from the redirect, and
 * trades a code or refresh token for an OAuth2Token at the token endpoint. A caller opens the URL
 * from GetAuthenticateRequestURL or its _2 variant, passes the redirect URL or page title to a
 * Parse method to get the code, then calls GetAuthenticateToken, and later
 * RefreshAuthenticateToken with the stored refresh token. Both token calls post a form body that
 * keeps secrets out of the formatted string. Their failures go through HandleException, which
 * turns web and IO errors into Cloud* and UnauthorizedAccessException types. CreateHttp then adds
 * the access token to API requests.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using Microsoft.Win32;

using Newtonsoft.Json;

namespace IMService.OAuth2
{
    /// <summary>
    /// Data contract with one value, read from the JSON member named access_token.
    /// </summary>
    [DataContract]
    class AuthedUser
    {
        [DataMember(Name = "access_token")]
        public SecureStringOperations.MelveRix accessToken;
    }

    static class OAuth2API
    {
        /// <summary>
        /// extraAuthParam is appended unescaped right after the redirect_uri value, so it must
        /// carry its own leading separator, e.g. "&amp;prompt=consent", and an empty string adds
        /// nothing. The other values are escaped, so scope "a b" is sent as "a%20b".
        /// </summary>
        public static Uri GetAuthenticateRequestURL(string authURL, string clientId, string scope, string callbackURL, string extraAuthParam)
        {
            return new Uri(string.Format("{0}?client_id={1}&scope={2}&response_type=code&redirect_uri={3}{4}",
                authURL, Uri.EscapeDataString(clientId), Uri.EscapeDataString(scope), Uri.EscapeDataString(callbackURL), extraAuthParam));
        }

        /// <summary>
        /// Same as GetAuthenticateRequestURL, except that the scope goes in a user_scope parameter
        /// instead of scope.
        /// </summary>
        public static Uri GetAuthenticateRequestURL_2(string authURL, string clientId, string scope, string callbackURL, string extraAuthParam)
        {
            return new Uri(string.Format("{0}?client_id={1}&user_scope={2}&response_type=code&redirect_uri={3}{4}",
                authURL, Uri.EscapeDataString(clientId), Uri.EscapeDataString(scope), Uri.EscapeDataString(callbackURL), extraAuthParam));
        }

        /// <summary>
        /// Checks in order: no query throws OperationCanceledException, and a code parameter is
        /// returned. An error parameter throws with error_description if present, else with the
        /// error value, so ?error=access_denied gives the message "access_denied". Any other query
        /// throws with the raw query text minus its leading '?'.
        /// </summary>
        public static string ParseAuthenticateRedirectURL(Uri url)
        {
            var query = url.GetQueryData();
            if(query == null)
                throw new OperationCanceledException();

            string code;
            if(query.TryGetValue("code", out code))
                return code;

            string error;
            if(query.TryGetValue("error", out error))
            {
                string error_description;
                if(query.TryGetValue("error_description", out error_description))
                    throw new UnauthorizedAccessException(error_description);
                else
                    throw new UnauthorizedAccessException(error);
            }
            throw new UnauthorizedAccessException(url.Query.Substring(1));
        }

        /// <summary>
        /// Reads the result from a page title instead of a URL: "Success code=abc" returns "abc",
        /// "Denied error=xyz" throws with "xyz", and any other title throws with the whole title.
        /// </summary>
        public static string ParseAuthenticateRedirectTitle(string title)
        {
            if(title.StartsWith("Success code="))
                return title.Substring("Success code=".Length);
            if(title.StartsWith("Denied error="))
                throw new UnauthorizedAccessException(title.Substring("Denied error=".Length));
            throw new UnauthorizedAccessException(title);
        }

        public static Task<OAuth2Token> GetAuthenticateToken(string tokenURL, string clientId, SecureStringOperations.MelveRix secret, string code, string callbackURL)
        {
            var req = tokenURL.CreateHttpWebRequestWithTimeout();
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            // The client_secret value is left as a [%] marker, and the secret is passed to
            // CreateStreamWithSecretData on its own rather than formatted into this string.
            string content = string.Format("code={0}&client_id={1}&client_secret=[%]&redirect_uri={2}&grant_type=authorization_code", Uri.EscapeDataString(code), Uri.EscapeDataString(clientId), Uri.EscapeDataString(callbackURL));

            var stream = SecureStringOperations.StreamOperations.CreateStreamWithSecretData(content, secret);

            // The returned task completes through tcs: the body is written first, the JSON
            // response is read in the continuation, and failures from either step go to
            // HandleException.
            return Task<OAuth2Token>.Factory.StartNewTCS((tcs) =>
            {
                req.SetStreamBody(stream).ContinueWithExceptionHandlerTCS(tcs, async () =>
                {
                    try
                    {
                        var result = await req.GetJsonResponse<OAuth2Token, OAuth2TokenSecret>();

                        var token = result.Item1;
                        // The secret fields are read into a separate OAuth2TokenSecret and copied
                        // onto the token object before it is handed back.
                        token.refreshToken = result.Item2.refreshToken;
                        token.accessToken = result.Item2.accessToken;
                        token.authedUser = result.Item2.authedUser;

                        tcs.SetResult(token);
                    }
                    catch(AggregateException e)
                    {
                        HandleException(tcs, e);
                    }
                }, HandleException);
            });
        }

        public static Task<OAuth2Token> RefreshAuthenticateToken(string tokenURL, string clientId, SecureStringOperations.MelveRix secret, SecureStringOperations.MelveRix refreshToken)
        {
            var req = tokenURL.CreateHttpWebRequestWithTimeout();
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            // Two [%] markers here, in the same order as the refreshToken and secret arguments
            // passed below.
            string content = string.Format("refresh_token=[%]&client_id={0}&client_secret=[%]&grant_type=refresh_token", Uri.EscapeDataString(clientId));

            var stream = SecureStringOperations.StreamOperations.CreateStreamWithSecretData(content, refreshToken, secret);

            return Task<OAuth2Token>.Factory.StartNewTCS((tcs) =>
            {
                req.SetStreamBody(stream).ContinueWithExceptionHandlerTCS(tcs, async () =>
                {
                    try
                    {
                        var result = await req.GetJsonResponse<OAuth2Token, OAuth2TokenSecret>();

                        var token = result.Item1;
                        token.refreshToken = result.Item2.refreshToken;
                        token.accessToken = result.Item2.accessToken;
                        token.authedUser = result.Item2.authedUser;
                        // For token refresh, the response may not include a new refresh token.
                        if(token.refreshToken == null || token.refreshToken.IsEmpty)
                            token.refreshToken = refreshToken;

                        tcs.SetResult(token);
                    }
                    catch(AggregateException e)
                    {
                        HandleException(tcs, e);
                    }
                }, HandleException);
            });
        }

        /// <summary>
        /// Each request built here carries the bearer token and a ConsistencyLevel: eventual
        /// header; the caller still sets the method and any body.
        /// </summary>
        public static HttpWebRequest CreateHttp(Uri uri, SecureStringOperations.MelveRix accessToken)
        {
            var req = (HttpWebRequest)WebRequest.Create(uri);
            req.Headers[HttpRequestHeader.Authorization] = "Bearer " + accessToken;
            req.Headers["ConsistencyLevel"] = "eventual";
            return req;
        }

        /// <summary>
        /// Built once for the Error type and shared by every error-body parse in HandleException.
        /// </summary>
        static DataContractJsonSerializer ErrorSerializer = new DataContractJsonSerializer(typeof(Error));

        /// <summary>
        /// Only the first inner exception is inspected. A WebException with a 502 response has the
        /// response disposed and becomes CloudNoNetworkConnnectionException. Any other response has
        /// its JSON body parsed as Error and mapped by HandleExceptionError, or falls back to the
        /// WebException itself if parsing fails. Without a response the status is mapped, and other
        /// errors go to HandleOtherException. TrySetException leaves an already completed tcs as it
        /// is.
        /// </summary>
        static void HandleException<T>(TaskCompletionSource<T> tcs, AggregateException exception)
        {
            var wee = exception.InnerException as WebException;
            if(wee != null)
            {
                var resp = wee.Response as HttpWebResponse;
                if(resp != null)
                {
                    if(resp.StatusCode == HttpStatusCode.BadGateway)
                    {
                        resp.Dispose();
                        tcs.TrySetException(new CloudNoNetworkConnnectionException(wee));
                    }
                    else
                    {
                        // The continuation runs synchronously on the default scheduler, so tcs is
                        // completed on whichever thread finished the parse.
                        resp.GetJsonResponse<Error>(ErrorSerializer)
                            .IgnoreExceptions()
                            .ContinueWith(task =>
                            {
                                if(task.Status == TaskStatus.RanToCompletion)
                                {
                                    var error = task.Result;
                                    tcs.TrySetException(HandleExceptionError(error, wee));
                                }
                                else
                                {
                                    tcs.TrySetException(wee);
                                }
                            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
                    }
                }
                else
                {
                    tcs.TrySetException(HandleWebExceptionStatus(wee.Status, wee));
                }
            }
            else
            {
                tcs.TrySetException(HandleOtherException(exception.InnerException));
            }
        }

        /// <summary>
        /// The listed codes are the standard OAuth 2.0 token error codes for a rejected request or
        /// credentials, so they become UnauthorizedAccessException. Any other code is kept in
        /// CloudUnknownException, and both keep the WebException as the inner exception.
        /// </summary>
        static Exception HandleExceptionError(Error error, WebException webException)
        {
            //Failure Error Codes
            if(error.code == "invalid_request" ||
                error.code == "invalid_client" ||
                error.code == "invalid_grant" ||
                error.code == "unauthorized_client" ||
                error.code == "unsupported_grant_type" ||
                error.code == "invalid_scope")
            {
                return new UnauthorizedAccessException(error.message, webException);
            }
            else
            {
                return new CloudUnknownException(error.message, error.code, webException);
            }
        }

        /// <summary>
        /// Only connect, name-resolution and keep-alive failures get their own types, with name
        /// resolution treated as no network connection. Every other status returns the WebException
        /// unchanged.
        /// </summary>
        static Exception HandleWebExceptionStatus(WebExceptionStatus status, WebException webException)
        {
            if(status == WebExceptionStatus.ConnectFailure)
                return new CloudConnectFailureException(webException);
            if(status == WebExceptionStatus.NameResolutionFailure)
                return new CloudNoNetworkConnnectionException(webException);
            if(status == WebExceptionStatus.KeepAliveFailure)
                return new CloudKeepAliveFailureException(webException);
            return webException;
        }

        /// <summary>
        /// An IOException becomes CloudConnectionClosedException; anything else passes through
        /// unchanged.
        /// </summary>
        static Exception HandleOtherException(Exception exception)
        {
            var ioe = exception as IOException;
            if(ioe != null)
                return new CloudConnectionClosedException(ioe);
            return exception;
        }
    }
}
