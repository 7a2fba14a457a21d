/*
 * Implements the cloud service contract for CloudMe on top of CloudMeAPI. Login state lives in the
 * _accessToken field and is persisted through the auth handler's SecureRefreshToken. Login first
 * tries the stored token against CloudMeAPI and falls back to the handler's dialog when there is
 * none or the call faults. The dialog feeds username and password to LoginWithUsernameAndPassword,
 * and CompleteLogin stores the result in both places. Request builders go through AccessTokenTask,
 * which silently restores the token from the handler when the field is empty, while account,
 * quota, upload-size and root-folder queries each fetch the user record anew.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using static CloudStorageService.Utils;
using SecureStringOperations;
using System.Threading;

namespace CloudStorageService.CloudMe
{
    class CloudMeService : ICloudService, IEDPService
    {
        /// <summary>
        /// Supplies the persisted token through SecureRefreshToken and shows the login dialog. It
        /// is set once in the constructor.
        /// </summary>
        private readonly IAuthHandler _authHandler;

        /// <summary>
        /// Null means this instance is not logged in; AccessTokenTask and Logout test it. Within
        /// this class, only Login, CompleteLogin and Logout write it.
        /// </summary>
        internal MelveRix _accessToken;

        /// <summary>
        /// Filled from the user record by GetRootFolderId, together with _username, and null until
        /// that runs.
        /// </summary>
        internal string _userId;
        internal string _username;
        public CloudMeService(IAuthHandler authHandler)
        {
            _authHandler = authHandler;
        }

        #region Login\Logout

        /// <summary>
        /// Completes once a token is in place. A stored token that CloudMeAPI.Login accepts is kept
        /// as is, a missing or rejected one leads to the dialog, and cancellation of the API call
        /// cancels the login.
        /// </summary>
        public Task Login()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                Action<TaskCompletionSource<VoidTaskResult>> showAuthAction =
                    SynchronizationContextDispatcher.CreateAction<TaskCompletionSource<VoidTaskResult>>(ShowAuth);
                MelveRix accessToken = _authHandler.SecureRefreshToken;
                if (accessToken == null)
                {
                    showAuthAction(tcs);
                }
                else
                {
                    CloudMeAPI.Login(accessToken)
                        .ContinueWithTCSTask(tcs, eTask =>
                        {
                            switch (eTask.Status)
                            {
                                // Only on success does the stored token become the live one. It is
                                // not written back to the handler, since it was read from there.
                                case TaskStatus.RanToCompletion:
                                    _accessToken = accessToken;
                                    tcs.TrySetResult();
                                    break;

                                // Any fault of the API call, whatever its cause, sends the user to
                                // the dialog instead of faulting the login task.
                                case TaskStatus.Faulted:
                                    AggregateException eAggr = eTask.Exception;
                                    showAuthAction(tcs);
                                    break;

                                case TaskStatus.Canceled:
                                    tcs.TrySetCanceled();
                                    break;
                            }
                        });
                }
            });
        }

        /// <summary>
        /// Callback handed to the login dialog. It requires exactly two entries, username then
        /// password, and otherwise throws ArgumentException synchronously, before any task starts.
        /// </summary>
        private Task<MelveRix> LoginWithUsernameAndPassword(MelveRix[] loginData, CancellationToken cancellationToken)
        {
            if (loginData == null || loginData.Length != 2)
            {
                throw new ArgumentException();
            }
            MelveRix username = loginData[0];
            MelveRix password = loginData[1];

            return Task<MelveRix>.Factory.StartNewTCS(tcs =>
            {
                // The credential is built by MergeTokens from both entries with a colon separator.
                // It is returned only after CloudMeAPI.Login accepts it, so the dialog receives
                // this merged value rather than anything the API call yields.
                var accessToken = MelveRix.MergeTokens(loginData, ":".ToMelveRix());
                CloudMeAPI.Login((MelveRix)accessToken)
                .ContinueWithTCS(tcs, user =>
                {
                    tcs.TrySetResult(accessToken);
                });
            });
        }

        /// <summary>
        /// When the dialog succeeds, its result goes to CompleteLogin, which both activates and
        /// persists it.
        /// </summary>
        private void ShowAuth(TaskCompletionSource<VoidTaskResult> tcs)
        {
            _authHandler.DialogAuthenticateSecure(LoginWithUsernameAndPassword)
                .ContinueWithTCS(tcs, authData =>
                {
                    CompleteLogin(tcs, authData);
                });
        }

        /// <summary>
        /// Sets the live token and writes it back to the handler, so a later Login or LoginSilent
        /// finds it; only then does it complete the caller's task.
        /// </summary>
        private void CompleteLogin(TaskCompletionSource<VoidTaskResult> tcs, MelveRix refreshToken)
        {
            _accessToken = refreshToken;
            _authHandler.SecureRefreshToken = _accessToken;
            tcs.TrySetResult();
        }

        /// <summary>
        /// Used when a request needs a token and none is live. With nothing stored, it returns a
        /// faulted task carrying CloudUnauthorizedAccessException and shows no dialog. Otherwise it
        /// adopts the stored value without contacting CloudMe.
        /// </summary>
        private Task LoginSilent()
        {
            MelveRix refreshToken = _authHandler.SecureRefreshToken;
            if (refreshToken == null)
            {
                return Task.Factory.FaultedTask(new CloudUnauthorizedAccessException());
            }
            return Task.Factory.StartNewTCS(tcs =>
            {
                CompleteLogin(tcs, refreshToken);
            });
        }

        /// <summary>
        /// Both branches leave the live and the stored token null, so a later request's silent
        /// login finds nothing stored until Login runs again. It makes no network call and returns
        /// a completed task.
        /// </summary>
        public Task Logout()
        {
            if (_accessToken == null)
            {
                _authHandler.SecureRefreshToken = null;
            }
            else
            {
                _accessToken = null;
                _authHandler.SecureRefreshToken = null;
            }
            return Task.Factory.CompletedTask();
        }

        internal Task<HttpWebRequest> CreateHttp(string url)
        {
            return AccessTokenTask(accessToken => CloudMeAPI.CreateHttp(url, accessToken));
        }

        public Task<IExternalDownloader> CreateExternalDownloader(string uri)
        {
            return AccessTokenTask(accessToken => CloudMeAPI.CreateExternalDownloader(uri, accessToken));
        }

        public Task<IExternalUploader> CreateExternalUploader(string uri)
        {
            return AccessTokenTask(accessToken => CloudMeAPI.CreateExternalUploader(uri, accessToken));
        }

        /// <summary>
        /// The action receives whatever _accessToken holds at that moment. When the field is null,
        /// LoginSilent restores it first and the action runs in the continuation.
        /// </summary>
        private Task<T> AccessTokenTask<T>(Func<MelveRix, T> action)
        {
            return Task<T>.Factory.StartNewTCS(tcs =>
            {
                if (_accessToken == null)
                {
                    LoginSilent()
                    .ContinueWithTCS(tcs, () =>
                    {
                        tcs.TrySetResult(action(_accessToken));
                    });
                }
                else
                {
                    tcs.TrySetResult(action(_accessToken));
                }
            });
        }

        #endregion Login\Logout

        /// <summary>
        /// A fixed set that depends neither on login state nor on the account.
        /// </summary>
        public CloudCapability GetCapability()
        {
            return (
                   CloudCapability.GetFolder
                 | CloudCapability.DeleteFolder
                 | CloudCapability.UpdateFolder
                 | CloudCapability.MoveFolder
                 | CloudCapability.CopyFolder

                 | CloudCapability.CopyFile
                 | CloudCapability.UpdateFile
                 | CloudCapability.MoveFile
                 | CloudCapability.CopyFile

                 | CloudCapability.GetAccount

                 | CloudCapability.Scope_Normal_File
                 | CloudCapability.Scope_Normal_Folder
                );
        }

        public KnownFolderKey SupportedFolders
        {
            get
            {
                return KnownFolderKey.None;
            }
        }

        /// <summary>
        /// Trash support is reported off, and EmptyTrash and GetTrashedItems throw
        /// NotSupportedException synchronously; checking the two flags is the way to avoid those
        /// throws.
        /// </summary>
        public bool IsEmptyTrashSupport
        {
            get
            {
                return false;
            }
        }

        public Task EmptyTrash()
        {
            throw new NotSupportedException();
        }

        public bool SupportGetTrashedItems
        {
            get
            {
                return false;
            }
        }

        public Task<ICloudEntry[]> GetTrashedItems(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Two chained calls. The user record gives the user id and username, then the account
        /// entry for that id supplies name, email, group and id. Country and account type are
        /// always empty strings.
        /// </summary>
        public Task<CloudAccountInfo> GetAccountInfo()
        {
            return Task<CloudAccountInfo>.Factory.StartNewTCS(tcs =>
            {
                CloudMeAPI.GetUserInfo(this)
                    .ContinueWithTCS(tcs, user =>
                    {
                        CloudMeAPI.GetAccountInfo(user.body.user.userId, this).ContinueWithTCS(tcs, userEntry =>
                         {
                             UserEntry info = userEntry.body.getUserEntryResponse.entry;
                             tcs.TrySetResult(new CloudAccountInfo()
                             {
                                 displayName = info.author.name,
                                 email = info.email,
                                 countryId = string.Empty,
                                 groupName = info.groupId,
                                 accountType = string.Empty,
                                 userId = info.userId,
                                 userName = user.body.user.username
                             });
                         });
                    });
            });
        }

        public Task<ICloudFolder> GetKnownFolder(KnownFolderKey key)
        {
            switch (key)
            {
                case KnownFolderKey.Root:
                    return Task<ICloudFolder>.Factory.StartNewTCS((Action<TaskCompletionSource<ICloudFolder>>)(tcs =>
                    {
                        GetRootFolderId().ContinueWithTCS(tcs, rootId =>
                        {
                            // The root id comes from a fresh user record. The folder's display
                            // name is fixed to "Cloud Drive", and its third constructor argument
                            // is null.
                            tcs.TrySetResult(new CloudMeFolder(rootId, "Cloud Drive", null, this));
                        });
                    }));
                // Trash has no folder of its own here, so it is refused as the unsupported keys are.
                case KnownFolderKey.Trash:
                default:
                    // SupportedFolders reports None, yet Root is accepted; every other key throws
                    // synchronously rather than returning a faulted task.
                    throw new System.ArgumentOutOfRangeException("key", key, "Not supported KnownFolderKey");
            }
        }

        /// <summary>
        /// Besides returning rootId, it caches the user id and username in the fields. Every call
        /// fetches the user record again.
        /// </summary>
        private Task<string> GetRootFolderId()
        {
                return Task<string>.Factory.StartNewTCS(tcs =>
            {
                CloudMeAPI.GetUserInfo(this)
                     .ContinueWithTCS(tcs, user =>
                     {
                         _userId = user.body.user.userId;
                         _username = user.body.user.username;
                         tcs.TrySetResult(user.body.user.rootId);
                     });
            });
        }

        /// <summary>
        /// No request is made here; the handle only wraps the id, the optional name and this
        /// service.
        /// </summary>
        public ICloudFile GetFileById(string fileId, string filename = null)
        {
            return new CloudMeFile(fileId, filename, this);
        }

        public ICloudFolder GetFolderById(string folderId, string foldername = null)
        {
            return new CloudMeFolder(folderId, foldername, this);
        }

        public Task<CloudQuota> GetQuota()
        {
            return Task<CloudQuota>.Factory.StartNewTCS(tcs =>
            {
                CloudMeAPI.GetUserInfo(this)
                .ContinueWithTCS(tcs, user =>
                {
                    // Only the first drive is read, and available is clamped at zero. For example,
                    // quotaLimit 100 with currentSize 120 gives available 0 while used stays 120.
                    long available = user.body.user.drives[0].quotaLimit - user.body.user.drives[0].currentSize;
                    tcs.TrySetResult(new CloudQuota()
                    {
                        available = available > 0 ? available : 0,
                        total = user.body.user.drives[0].quotaLimit,
                        used = user.body.user.drives[0].currentSize
                    });
                });
            });
        }

        public Task<long> GetMaxUploadSize()
        {
            return Task<long>.Factory.StartNewTCS(tcs =>
            {
                CloudMeAPI.GetUserInfo(this)
                .ContinueWithTCS(tcs, user =>
                {
                    // Taken from the first drive of a freshly fetched user record.
                    tcs.TrySetResult(user.body.user.drives[0].maxFileSize);
                });
            });
        }

        public String GetDomain(ICloudEntry cloudEntry)
        {
            // The entry is not consulted; every call returns the host part of a fixed CloudMe API
            // address.
            Uri uri = new Uri("https://www.cloudme.com/v1");
            return uri.Host;
        }
    }
}
