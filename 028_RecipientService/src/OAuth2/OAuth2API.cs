/*
 * Builds OAuth2 authorize URLs, pulls the code or access token out of a redirect URL or window
 * title, and trades a code or refresh token for tokens at a token endpoint. The token calls POST a
 * form body made by CreateStreamWithSecretData, send the client id and secret as a Basic header
 * too, and merge the two JSON contracts into one OAuth2Token. Their failures pass through
 * HandleException, which maps HTTP, network and IO errors to the Cloud exception types or
 * UnauthorizedAccessException. CreateHttp then prepares API requests with the access token as a
 * Bearer header.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Net;
using System.IO;
using System.Threading.Tasks;
using System.Text;
using System.Threading;
using SecureStringOperations;
using WZString = System.String;

namespace RecipientService.OAuth2
{
	public static class OAuth2API
	{
		#region API Parameter DataTypes
		/// <summary>
		/// Plain fields and token fields are split into two contracts over the same JSON body, so
		/// only the tokens are read into MelveRix.
		/// </summary>
		[DataContract]
		private class OAuth2Data
		{
			[DataMember(Name = "token_type")]
			public string tokenType { get; set; }

			[DataMember(Name = "expires_in")]
			public int expiresIn { get; set; }

			[DataMember(Name = "authed_user")]
			public AuthedUser authedUser { get; set; }
		}
		[DataContract]
		private class OAuth2Secret
		{
			[DataMember(Name = "access_token")]
			public MelveRix accessToken { get; set; }

			[DataMember(Name = "refresh_token")]
			public MelveRix refreshToken { get; set; }
		}
		#endregion

		/// <summary>
		/// Shared by every call; ErrorSerializer decodes the error body of a failed token request
		/// in HandleException.
		/// </summary>
		private static DataContractJsonSerializer OAuth2TokenSerializer = new DataContractJsonSerializer(typeof(OAuth2Token));
		private static DataContractJsonSerializer ErrorSerializer = new DataContractJsonSerializer(typeof(Error));

		/// <summary>
		/// clientId, scope and callbackURL are escaped, but responseType and extraAuthParam go in
		/// raw, so extraAuthParam must be empty or start with "&amp;". For example clientId "a b"
		/// becomes "client_id=a%20b".
		/// </summary>
		public static Uri GetAuthenticateRequestURL(string authURL, string clientId, string scope, string responseType, string callbackURL, string extraAuthParam)
		{
			var authenticateURL = 
				authURL
				+ "?client_id=" + Uri.EscapeDataString(clientId)
				+ "&scope=" + Uri.EscapeDataString(scope)
				+ "&response_type=" + responseType
				+ "&redirect_uri=" + Uri.EscapeDataString(callbackURL)
				+ extraAuthParam;
			return new Uri(authenticateURL);
		}

		/// <summary>
		/// Same as GetAuthenticateRequestURL except the scope is sent as user_scope.
		/// </summary>
		public static Uri GetAuthenticateRequestURL_2(string authURL, string clientId, string scope, string responseType, string callbackURL, string extraAuthParam)
		{
			var authenticateURL = 
			authURL
				+ "?client_id=" + Uri.EscapeDataString(clientId)
				+ "&user_scope=" + Uri.EscapeDataString(scope)
				+ "&response_type=" + responseType
				+ "&redirect_uri=" + Uri.EscapeDataString(callbackURL)
				+ extraAuthParam;
			return new Uri(authenticateURL);
		}

		/// <summary>
		/// A null query map is treated as the user cancelling. Without a code, the exception
		/// message is error_description if present, else error, else the raw query minus its
		/// leading '?'.
		/// </summary>
		public static WZString ParseAuthenticateRedirectURL(Uri url)
		{
			var query = url.GetQueryData();
			if (null == query)
				throw new OperationCanceledException();

			string codeString;
			if (query.TryGetValue("code", out codeString))
				return codeString;
			else
			{
				string errorString;
				if (query.TryGetValue("error", out errorString))
				{
					string errorDescriptionString;
					if (query.TryGetValue("error_description", out errorDescriptionString))
						throw new UnauthorizedAccessException(errorDescriptionString);
					else
						throw new UnauthorizedAccessException(errorString);
				}
				else
					throw new UnauthorizedAccessException(url.Query.Substring(1));
			}
		}

		/// <summary>
		/// Same order of checks as ParseAuthenticateRedirectURL, but access_token is read from the
		/// URL fragment.
		/// </summary>
		public static WZString ParseAuthenticateRedirectTokenURL(Uri url)
		{
			var fragment = url.GetFragmentData();
			if (null == fragment)
				throw new OperationCanceledException();

			string accessTokenString;
			if (fragment.TryGetValue("access_token", out accessTokenString))
				return accessTokenString;
			else
			{
				string errorString;
				if (fragment.TryGetValue("error", out errorString))
				{
					string errorDescriptionString;
					if (fragment.TryGetValue("error_description", out errorDescriptionString))
						throw new UnauthorizedAccessException(errorDescriptionString);
					else
						throw new UnauthorizedAccessException(errorString);
				}
				else
					throw new UnauthorizedAccessException(url.Fragment.Substring(1));
			}
		}

		/// <summary>
		/// "Success code=abc" returns "abc", "Denied error=access_denied" throws with
		/// "access_denied", and any other title throws with the whole title.
		/// </summary>
		public static WZString ParseAuthenticateRedirectTitle(WZString title)
		{
			if (title.StartsWith("Success code="))
				return title.Substring("Success code=".Length);
			else if (title.StartsWith("Denied error="))
				throw new UnauthorizedAccessException(title.Substring("Denied error=".Length));
			else
				throw new UnauthorizedAccessException(title);
		}

		public static Task<OAuth2Token> GetAuthenticateToken(
			string tokenURL,
			string clientId,
			MelveRix secret,
			string code,
			string callbackURL)
		{
			var req = (HttpWebRequest)WebRequest.Create(tokenURL);
			req.Method = "POST";
			req.ContentType = "application/x-www-form-urlencoded";

			// client_secret holds the [%] marker, not the secret; the secret goes separately to
			// CreateStreamWithSecretData and is never joined into this string.
			var tokenParam =
				"code=" + Uri.EscapeDataString(code)
				+ "&client_id=" + Uri.EscapeDataString(clientId)
				+ "&client_secret=[%]"
				+ "&redirect_uri=" + Uri.EscapeDataString(callbackURL)
				+ "&grant_type=authorization_code";
			var stream = tokenParam.CreateStreamWithSecretData(secret);

			// The Basic header is clientId and secret merged with ":" then Base64 encoded, so the
			// credentials travel in both header and body.
			var tokenParamSec = MelveRix.MergeTokens(new[] { MelveRix.ToMelveRix(clientId), secret }, MelveRix.ToMelveRix(":")).ToBase64();
			req.Headers[HttpRequestHeader.Authorization] = "Basic " + tokenParamSec;

			// SetStreamBody writes the body first; HandleException handles failures there, and
			// failures reading the response are caught below and sent to it as well.
			return Task<OAuth2Token>.Factory.StartNewTCS(tcs =>
				req.SetStreamBody(stream).ContinueWithExceptionHandlerTCS(tcs, async () =>
				{
					try
					{
						var response = await req.GetJsonResponse<OAuth2Data, OAuth2Secret>();
						var token = new OAuth2Token
						{
							accessToken = response.Item2.accessToken,
							refreshToken = response.Item2.refreshToken,
							tokenType = response.Item1.tokenType,
							expiresIn = response.Item1.expiresIn,
							authedUser = response.Item1.authedUser,
						};
						// Rewinds and zeroes the body stream once the token is built, so the code
						// and secret don't stay in it.
						stream.Seek(0, SeekOrigin.Begin);
						stream.ZeroStream();
						tcs.SetResult(token);
					}
					catch (AggregateException exception)
					{
						HandleException(tcs, exception);
					}
				}, HandleException));
		}

		public static Task<OAuth2Token> RefreshAuthenticateToken(
			string tokenURL,
			string clientId,
			MelveRix secret,
			MelveRix refreshToken,
			string extraAuthParam)
		{
			var req = (HttpWebRequest)WebRequest.Create(tokenURL);
			req.Method = "POST";
			req.ContentType = "application/x-www-form-urlencoded";

			// The two [%] markers are in the same order as refreshToken and secret in the call
			// below.
			var tokenParam =
				"refresh_token=[%]"
				+ "&client_id=" + Uri.EscapeDataString(clientId)
				+ "&client_secret=[%]"
				+ "&grant_type=refresh_token"
				+ extraAuthParam;
			var stream = tokenParam.CreateStreamWithSecretData(refreshToken, secret);

			var tokenParamSec = MelveRix.MergeTokens(new[] { MelveRix.ToMelveRix(clientId), secret }, MelveRix.ToMelveRix(":")).ToBase64();
			req.Headers[HttpRequestHeader.Authorization] = "Basic " + tokenParamSec;

			return Task<OAuth2Token>.Factory.StartNewTCS(tcs =>
				req.SetStreamBody(stream).ContinueWithExceptionHandlerTCS(tcs, async () =>
				{
					try
					{
						var response = await req.GetJsonResponse<OAuth2Data, OAuth2Secret>();
						var token = new OAuth2Token
						{
							accessToken = response.Item2.accessToken,
							tokenType = response.Item1.tokenType,
							expiresIn = response.Item1.expiresIn,
							authedUser = response.Item1.authedUser,
						};
						// A refresh response may omit refresh_token; the new token's refreshToken
						// is then left unset and the caller must keep the one it holds.
						if (null != response.Item2.refreshToken)
							token.refreshToken = response.Item2.refreshToken;
						tcs.SetResult(token);
					}
					catch (AggregateException exception)
					{
						HandleException(tcs, exception);
					}
				}, HandleException));
		}

		/// <summary>
		/// The header is "Bearer" and the token joined by a space; the merged MelveRix is cleared
		/// once the header holds its string form.
		/// </summary>
		public static HttpWebRequest CreateHttp(Uri uri, MelveRix accessToken)
		{
			var req = (HttpWebRequest)WebRequest.Create(uri);

			var accessTokenHeader = MelveRix.MergeTokens(new[] { MelveRix.ToMelveRix("Bearer"), accessToken }, MelveRix.ToMelveRix(" "));
			req.Headers[HttpRequestHeader.Authorization] = accessTokenHeader.ToString();
			accessTokenHeader.Clear();

			return req;
		}

		/// <summary>
		/// A 502 response is disposed and reported as no network connection. Any other HTTP
		/// response has its body read as Error; if that succeeds the error code picks the
		/// exception, otherwise the original WebException is used. With no response the
		/// WebExceptionStatus decides. TrySetException leaves an already finished task as it is.
		/// </summary>
		private static void HandleException<T>(TaskCompletionSource<T> tcs, AggregateException exception)
		{
			var exc = exception.InnerException as WebException;
			if (null != exc)
			{
				var response = exc.Response as HttpWebResponse;
				if (null != response)
				{
					if (HttpStatusCode.BadGateway == response.StatusCode)
					{
						((IDisposable)response).Dispose();
						tcs.TrySetException(new CloudNoNetworkConnnectionException(exc));
					}
					else
						response.GetJsonResponse<Error>(ErrorSerializer).IgnoreExceptions().ContinueWith(task =>
						{
							if (TaskStatus.RanToCompletion == task.Status)
							{
								var error = task.Result;
								tcs.TrySetException(HandleExceptionError(error, exc));
							}
							else
								tcs.TrySetException(exc);
						}, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
				}
				else
					tcs.TrySetException(HandleWebExceptionStatus(exc.Status, exc));
			}
			else
				tcs.TrySetException(HandleOtherException(exception.InnerException));
		}

		/// <summary>
		/// The six listed codes become UnauthorizedAccessException; any other code becomes
		/// CloudUnknownException keeping both code and message.
		/// </summary>
		private static Exception HandleExceptionError(Error error, WebException webException)
		{
			if (error.code == "invalid_request"
				|| error.code == "invalid_client"
				|| error.code == "invalid_grant"
				|| error.code == "unauthorized_client"
				|| error.code == "unsupported_grant_type"
				|| error.code == "invalid_scope")
				return new UnauthorizedAccessException(error.message, webException);
			else
				return new CloudUnknownException(error.message, error.code, webException);
		}

		/// <summary>
		/// Name resolution failure is reported as no network connection; statuses not listed return
		/// the WebException unchanged.
		/// </summary>
		private static Exception HandleWebExceptionStatus(WebExceptionStatus status, WebException webException)
		{
			if (status == WebExceptionStatus.ConnectFailure)
				return new CloudConnectFailureException(webException);
			else if (status == WebExceptionStatus.NameResolutionFailure)
				return new CloudNoNetworkConnnectionException(webException);
			else if (status == WebExceptionStatus.KeepAliveFailure)
				return new CloudKeepAliveFailureException(webException);
			else
				return webException;
		}

		/// <summary>
		/// IOException becomes CloudConnectionClosedException; anything else passes through
		/// unchanged.
		/// </summary>
		private static Exception HandleOtherException(Exception exception)
		{
			var ioe = exception as IOException;
			if (null != ioe)
				return new CloudConnectionClosedException(ioe);
			else
				return exception;
		}

		private static WZString Base64Encode(WZString data)
		{
			// "ab" gives bytes 0x61 0x62 and then "YWI=".
			var bytes = Encoding.UTF8.GetBytes(data);
			return Convert.ToBase64String(bytes);
		}
	}
}
