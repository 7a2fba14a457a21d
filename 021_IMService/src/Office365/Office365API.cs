/*
 * Wraps calls to Microsoft Graph and to a server-info endpoint as Tasks completed through a
 * TaskCompletionSource. Each public method builds a URL, waits for the request object from the
 * OAuth2 or Office365 service, sends it, and completes the task with the parsed JSON or string
 * reply. Failures at each stage are passed to HandleException, which maps web and IO errors to the
 * program's cloud exception types before faulting the task. GetServerInfo copies selected keys of
 * its flat JSON reply into a ZenlaRoServerInfo.
 */
using IMService.OAuth2;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Script.Serialization;
using SecureStringOperations;
using static IMService.Util.Crypto;

namespace IMService.Office365
{
  static class Office365API
  {
    /// <summary>
    /// Serializers are built once and reused by every call instead of being created per request.
    /// </summary>
    static readonly DataContractJsonSerializer UserSerializer = new DataContractJsonSerializer(typeof(User));
    static readonly DataContractJsonSerializer GroupsSerializer = new DataContractJsonSerializer(typeof(Groups));


    /// <summary>
    /// Base address only; GetServerInfo appends the query string to it.
    /// </summary>
    const string ZenlaRoGetServerInfoURL = "https://api.sharing-host.example/api/v3/server/info";
    static readonly JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();

    const string Version = "v1.0";
    const string RootURL = "https://graph.microsoft.com/{0}/";
    /// <summary>
    /// Doubled braces are literal braces for string.Format; {0} becomes the conversation Topic and
    /// {1} the HTML Content of a single post in a single thread, so both must already be
    /// JSON-escaped.
    /// </summary>
    const string Body = "{{\"Topic\": \"{0}\",\"Threads\": [{{\"Posts\": [{{\"Body\": {{\"ContentType\": \"HTML\",\"Content\": \"{1}\"}}}}]}}]}}";

    /// <summary>
    /// Two nested continuations: first wait for the authorized request from the OAuth2 service,
    /// then for its JSON reply deserialized as a User; either failure goes to HandleException.
    /// </summary>
    public static Task<User> GetUser(OAuth2Service oauth)
    {
      return Task<User>.Factory.StartNewTCS<User>(tcs =>
      {
        var url = string.Format(RootURL, Version) + "me";
        var request2worker = oauth.CreateHttp(url);
        request2worker.ContinueWithExceptionHandlerTCS(tcs, (req) =>
        {
          req.GetJsonResponse<User>(UserSerializer).CompleteWithExceptionHandlerTCS(tcs, HandleException);
        }, HandleException);
      }
      );
    }

    public static Task<OfficeGroup[]> GetGroups(OAuth2Service oauth)
    {
      return Task<OfficeGroup[]>.Factory.StartNewTCS<OfficeGroup[]>(tcs =>
      {
        // The filter keeps only groups whose groupTypes contains 'unified'; %20 is an encoded
        // space inside the OData expression.
        var url = string.Format(RootURL, Version) + "me/memberOf/$/microsoft.graph.group" + "?$count=true&$filter=groupTypes/any(a:a%20eq%20'unified')";
        var request2worker = oauth.CreateHttp(url);
        request2worker.ContinueWithExceptionHandlerTCS(tcs, (req) =>
        {
          req.GetJsonResponse<Groups>(GroupsSerializer).CompleteWithExceptionHandlerTCS<OfficeGroup[], Groups>(tcs, (groups) =>
          {
            // The deserialized wrapper is unwrapped so callers get the array itself.
            tcs.TrySetResult(groups.groups);
          }, HandleException);
        }, HandleException);
      }
      );
    }

    /// <summary>
    /// The message carries subject and body in one string, split at the first '|'.
    /// </summary>
    public static Task SendMessage(Office365Service service, string groupId, string message)
    {
      return Task.Factory.StartNewTCS(tcs =>
      {
        // With Domain "d" and groupId "g1" the URL becomes
        // ".../v1.0/d/groups('g1')/Conversations".
        var url = string.Format(RootURL, Version) + service.Domain + string.Format("/groups('{0}')/Conversations", groupId);
        var request2worker = service.CreateHttp(url);
        request2worker.ContinueWithExceptionHandlerTCS(tcs, (req) =>
        {
          req.Method = "POST";
          req.ContentType = "application/json";
          // Given "Hi|<b>x</b>|y", the subject is "Hi" and the body "<b>x</b>|y"; without any '|',
          // IndexOf returns -1 and Substring(0, -1) throws ArgumentOutOfRangeException.
          var subject = HttpUtility.JavaScriptStringEncode(message.Substring(0, message.IndexOf('|')));
          var body = HttpUtility.JavaScriptStringEncode(message.Substring(message.IndexOf('|') + 1));
          var data = string.Format(Body, subject, body);
          // The body is written before the response is requested, since the request stream can't
          // be written once the response has been fetched.
          req.SetStringBody(data).ContinueWithExceptionHandlerTCS(tcs, () =>
          {
            req.GetStringResponse().CompleteWithExceptionHandlerTCS(tcs, HandleException);
          }, HandleException);
        }, HandleException);
      }
      );
    }

    public static Task<ZenlaRoServerInfo> GetServerInfo(string src, string srcid, bool? getValues, string release, string build)
    {
      // The query string is built on the caller's thread before the task starts; values are
      // appended as given.
      var sb = new StringBuilder(ZenlaRoGetServerInfoURL);
      sb.Append($"?src={src}");
      sb.Append($"&srcid={srcid}");
      // A null getValues leaves the parameter out entirely rather than sending false.
      if (getValues.HasValue)
      {
        sb.Append((getValues.Value ? "&getValues=true" : "&getValues=false"));
      }
      // Null or empty release and build are omitted from the query.
      if (!string.IsNullOrEmpty(release))
      {
        sb.Append($"&release={release}");
      }
      if (!string.IsNullOrEmpty(build))
      {
        sb.Append($"&build={build}");
      }

      return Task<ZenlaRoServerInfo>.Factory.StartNewTCS<ZenlaRoServerInfo>(tcs =>
      {
        var request = HttpWebRequestExtension.CreateHttpWebRequestWithTimeout(sb.ToString());
        // Sent as POST with no body; all inputs travel in the query string.
        request.Method = "POST";
        request.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
        request.GetStringResponse().ContinueWithExceptionHandlerTCS<string, ZenlaRoServerInfo>(tcs, (stringResult) =>
        {
          // The reply is read as a flat string-to-string map; any of the keys read below that is
          // missing makes the indexer throw KeyNotFoundException.
          var response = javaScriptSerializer.Deserialize<Dictionary<string, string>>(stringResult);

          var zenlaRoServerInfo = new ZenlaRoServerInfo();
          zenlaRoServerInfo.apiVersion = response["api"].ToString();
          zenlaRoServerInfo.serverTime = response["timestamp"].ToString();
          zenlaRoServerInfo.serverVersion = response["version"].ToString();
          // The secret is kept as a MelveRix rather than a plain string field.
          zenlaRoServerInfo.office365Secret = MelveRix.ToMelveRix(response["v_o3sk"].ToString());
          zenlaRoServerInfo.office365SecretExpireDate = response["v_o3date"].ToString();
          // The whole map is kept so callers can read keys beyond those copied into named fields.
          zenlaRoServerInfo.stringList = response;

          tcs.TrySetResult(zenlaRoServerInfo);
        }, HandleException);
      }
      );
    }


    /// <summary>
    /// Maps a failed stage to the exception the caller sees; only the inner exception of the
    /// AggregateException is inspected.
    /// </summary>
    static void HandleException<T>(TaskCompletionSource<T> tcs, AggregateException exception)
    {
      var webException = exception.InnerException as WebException;
      if (webException != null)
      {
        var response = webException.Response as HttpWebResponse;
        if (response != null)
        {
          // A 502 reply is reported as a lost network connection; its response is disposed because
          // its body is never read.
          if (response.StatusCode == HttpStatusCode.BadGateway)
          {
            response.Dispose();
            tcs.TrySetException(new CloudNoNetworkConnnectionException(webException));
          }
          else
          {
            // Tries to parse the Graph error body; if that parse fails, the original WebException
            // is set instead.
            response.GetJsonResponse<Error>(ErrorSerializer).IgnoreExceptions().ContinueWith(task =>
            {
              if (task.Status == TaskStatus.RanToCompletion)
              {
                var result = task.Result;
                tcs.TrySetException(HandleExceptionError(result, webException));
              }
              else
                tcs.TrySetException(webException);
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
          }
        }
        else
          tcs.TrySetException(HandleWebExceptionStatus(webException.Status, webException));
      }
      else
        tcs.TrySetException(HandleOtherException(exception.InnerException));
    }


    /// <summary>
    /// Used only by HandleException to read Graph error bodies.
    /// </summary>
    private static System.Runtime.Serialization.Json.DataContractJsonSerializer ErrorSerializer =
        new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(Error));

    /// <summary>
    /// An "ErrorInvalidUser" code becomes a permissions exception; any other code is wrapped with
    /// its message and code.
    /// </summary>
    static Exception HandleExceptionError(Error error, WebException webException)
    {
      if (error.errorDetails.code == "ErrorInvalidUser")
      {
        return new CloudOffice365LackPermissionsException();
      }
      return new CloudUnknownException(error.errorDetails.message, error.errorDetails.code, webException);
    }

    /// <summary>
    /// Connect, name-resolution and keep-alive failures get dedicated types; any other status
    /// returns the WebException unchanged.
    /// </summary>
    static Exception HandleWebExceptionStatus(WebExceptionStatus status, WebException webException)
    {
      if (status == WebExceptionStatus.ConnectFailure)
        return new CloudConnectFailureException(webException);
      if (status == WebExceptionStatus.NameResolutionFailure)
        return new CloudNoNetworkConnnectionException(webException);
      if (status == WebExceptionStatus.KeepAliveFailure)
        return new CloudKeepAliveFailureException(webException);
      return webException;
    }

    /// <summary>
    /// IOExceptions become connection-closed errors; anything else passes through as is.
    /// </summary>
    static Exception HandleOtherException(Exception exception)
    {
      var ioException = exception as IOException;
      if (ioException != null)
        return new CloudConnectionClosedException(ioException);
      return exception;
    }
  }

  /// <summary>
  /// Holds the fields copied from the server-info reply, plus the full key/value map.
  /// </summary>
  internal class ZenlaRoServerInfo
  {
    public string serverVersion;
    public string apiVersion;
    public string serverTime;
    public MelveRix office365Secret;
    public string office365SecretExpireDate;
    public Dictionary<string, string> stringList;
  }
}
