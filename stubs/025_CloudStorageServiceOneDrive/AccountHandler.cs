// Stands in for the host's account handler of the services that no picker makes here (OneDrive,
// Teams files): the picker core's own PickerAuthHandler (tokens in the account's registry key, the
// loopback callback listener), with the user's browser played by a loopback-only redirect follower.
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;
using CloudStoragePicker;
using Microsoft.Win32;

namespace StandIns.Graph
{
    public class AccountHandler : PickerAuthHandler, IAuthHandler
    {
        public AccountHandler(RegistryKey accountKey) : base(accountKey)
        {
        }

        /// <summary>
        /// The browser opens the sign-in address and, as after the user agrees, follows the
        /// redirects; it stops where the way leaves this computer (the application's own page).
        /// As with a real browser, the task ends only by cancellation: the code comes back
        /// through the local callback listener.
        /// </summary>
        Task<string> IAuthHandler.WebAuthenticate(Uri request, Uri callback, int width, int height, WebAuthenticationMode mode, CancellationToken cancellationToken)
        {
            if ((mode & WebAuthenticationMode.External) == 0)
                return Task<string>.Factory.FaultedTask(new NotSupportedException());
            Task.Run(() => Follow(request));
            var tcs = new TaskCompletionSource<string>();
            cancellationToken.Register(() => tcs.TrySetCanceled());
            return tcs.Task;
        }

        static void Follow(Uri url)
        {
            for (int hops = 0; hops < 10 && url.IsLoopback; hops++)
            {
                var req = (HttpWebRequest)WebRequest.Create(url);
                req.AllowAutoRedirect = false;
                HttpWebResponse resp;
                try { resp = (HttpWebResponse)req.GetResponse(); }
                catch (WebException ex) when (ex.Response != null) { resp = (HttpWebResponse)ex.Response; }
                catch (WebException) { return; }
                using (resp)
                {
                    int status = (int)resp.StatusCode;
                    if (status < 300 || status >= 400)
                        return;
                    url = new Uri(url, resp.Headers["Location"]);
                }
            }
        }
    }
}
