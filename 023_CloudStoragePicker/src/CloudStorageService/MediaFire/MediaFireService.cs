/*
 * Implements the cloud-service contract for the storage provider. It keeps one short-lived access
 * token in memory, and keeps a refresh record in the auth handler: email, password and signature
 * joined by '|'. Login uses the stored record to ask for a token and falls back to the login
 * dialog if there is none or the request fails. The dialog's login routine returns a four-part
 * record, and CompleteLogin splits it into the in-memory token and the stored three-part record.
 * HttpExecute and the two external-transfer methods go through AccessTokenTask, which reuses the
 * token within its six-minute window and otherwise requests a new one from the stored record
 * first.
 */
using System;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ExternalManager;

namespace CloudStorageService.MediaFire
{
    internal class MediaFireService : ICloudService, IEDPService
    {
        // ********************************************************************
        // public static methods
        // ********************************************************************
        public static MediaFireConfig CreateConfig(String applicationId, String APIKey)
        {
            return new MediaFireConfig(applicationId, APIKey);
        }


        // ********************************************************************
        // private fields
        // ********************************************************************
        private readonly IAuthHandler _authHandler;
        /// <summary>
        /// applicationId is sent with every token request and is also hashed into the signature;
        /// APIKey is used only inside the signature.
        /// </summary>
        private readonly MediaFireConfig _config;

        /// <summary>
        /// null means there is no usable token; AccessTokenTask then rebuilds one from the stored
        /// refresh record.
        /// </summary>
        private String _accessToken;
        /// <summary>
        /// Both values are Environment.TickCount milliseconds, and the end is always set to the
        /// start plus 360000, a six-minute window. AccessTokenTask compares differences rather than
        /// raw values, so the window still holds when TickCount wraps past int.MaxValue.
        /// </summary>
        private int _tokenValidStart;
        private int _tokenValidEnd;


        // ********************************************************************
        // constructor
        // ********************************************************************
        public MediaFireService(IAuthHandler authHandler, MediaFireConfig config)
        {
            _authHandler = authHandler;
            _config = config;

            _accessToken = null;
        }


        // ********************************************************************
        // public methods
        // ********************************************************************
        public KnownFolderKey SupportedFolders
        {
            get { return KnownFolderKey.None; }
        }

        public bool IsEmptyTrashSupport
        {
            get { return true; }
        }

        public Task EmptyTrash()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                MediaFireAPI.EmptyTrash(this).ContinueWithTCS(tcs, () =>
                {
                    tcs.TrySetResult();
                });
            });
        }

        public bool SupportGetTrashedItems
        {
            get { return false; }
        }

        public Task<ICloudEntry[]> GetTrashedItems(CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new NotSupportedException();
        }

        public Task Login()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                // show authorization page.
                Action<TaskCompletionSource<VoidTaskResult>> showAuthAction =
                    SynchronizationContextDispatcher.CreateAction<TaskCompletionSource<VoidTaskResult>>(ShowAuth);

                // A stored record means an earlier login succeeded; its three '|' parts are email,
                // password and signature, in the order CompleteLogin wrote them.
                SecureStringOperations.MelveRix refreshToken = _authHandler.SecureRefreshToken;
                if (refreshToken != null)
                {
                    SecureStringOperations.MelveRix[] tokens =
                        refreshToken.SplitToTokens(SecureStringOperations.MelveRix.ToMelveRix("|"));

                    MediaFireAPI.GetAccessToken(tokens[0].ToString(), tokens[1], _config.applicationId,
                                                tokens[2].ToString())
                        .ContinueWithTCSTask(tcs,
                                         task =>
                                         {
                                             // On success the token is stored with a fresh window;
                                             // on failure the user is sent to the login dialog
                                             // instead of getting an error; on cancellation the
                                             // login task is cancelled.
                                             switch (task.Status)
                                             {
                                                 case TaskStatus.RanToCompletion:
                                                     string accessToken = task.Result;
                                                     _authHandler.SecureRefreshToken = refreshToken;

                                                     _accessToken = accessToken;
                                                     _tokenValidStart = Environment.TickCount;
                                                     _tokenValidEnd = _tokenValidStart + 360000;
                                                     tcs.TrySetResult();
                                                     break;

                                                 case TaskStatus.Faulted:
                                                     Exception ex = task.Exception;
                                                     // A failed refresh is not reported to the caller;
                                                     // tcs is completed later by the dialog path.
                                                     showAuthAction(tcs);
                                                     break;

                                                 case TaskStatus.Canceled:
                                                     tcs.TrySetCanceled();
                                                     break;
                                             }
                                         });
                }
                else
                {
                    showAuthAction(tcs);
                }
            });
        }

        /// <summary>
        /// Clears both the stored record and the in-memory token, so any later call through
        /// AccessTokenTask fails with CloudUnauthorizedAccessException until Login runs again.
        /// </summary>
        public Task Logout()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                _authHandler.SecureRefreshToken = null;
                _accessToken = null;
                _tokenValidStart = 0;
                _tokenValidEnd = 0;
                tcs.TrySetResult();
            });
        }

        public Task<CloudAccountInfo> GetAccountInfo()
        {
            return Task<CloudAccountInfo>.Factory.StartNewTCS(tcs =>
            {
                MediaFireAPI.GetAccountInfo(this).ContinueWithTCS(tcs, accountInfo =>
                {
                    // Only the exact string "Yes" gives the paid-account label; any other value,
                    // including null, gives the free one.
                    string accountType = accountInfo.premium == "Yes" ? CloudStoragePicker.MediaFire.Resources.MEDIAFIRE_PRO_ACCOUNT : CloudStoragePicker.MediaFire.Resources.MEDIAFIRE_FREE_ACCOUNT;

                    tcs.TrySetResult(new CloudAccountInfo
                                         {
                                             userName = accountInfo.displayName,
                                             email = accountInfo.email,
                                             countryId = accountInfo.location ?? String.Empty,
                                             groupName = String.Empty,
                                             userId = String.Empty,
                                             accountType = accountType
                                         });
                });
            });
        }

        public Task<ICloudFolder> GetKnownFolder(KnownFolderKey key)
        {
            ICloudFolder cloudStorage;
            switch (key)
            {
                case KnownFolderKey.Root:
                case KnownFolderKey.Home:
                    // Root and Home both map to the folder id "myfiles" with no parent; any other
                    // key throws at once instead of returning a faulted task.
                    cloudStorage = new MediaFireFolder("myfiles", null, this, null);
                    break;

                default:
                    throw new ArgumentOutOfRangeException("key", key, "Not supported KnownFolderKey");
            }

            return Task<ICloudFolder>.Factory.CompletedTask(cloudStorage);
        }

        /// <summary>
        /// Drops everything up to and including the last colon, so "a:b:xyz" becomes "xyz" and an
        /// id with no colon stays as it is; no request is made here.
        /// </summary>
        public ICloudFile GetFileById(String fileId, string filename = null)
        {
            String id = fileId;
            if (fileId.LastIndexOf(':') != -1)
            {
                id = fileId.Substring(fileId.LastIndexOf(':') + 1);
            }

            return new MediaFireFile(id, null, this, filename);
        }

        public ICloudFolder GetFolderById(String folderId, string foldername = null)
        {
            // Only an exact empty string is rejected, and this check runs before the prefix is
            // removed.
            if (folderId == String.Empty)
            {
                throw new CloudFileNotFoundException(foldername);
            }

            String id = folderId;
            if (folderId.LastIndexOf(':') != -1)
            {
                id = folderId.Substring(folderId.LastIndexOf(':') + 1);
            }

            return new MediaFireFolder(id, null, this, foldername);
        }

        public Task<CloudQuota> GetQuota()
        {
            return Task<CloudQuota>.Factory.StartNewTCS(tcs => MediaFireAPI.GetAccountInfo(this).ContinueWithTCS(tcs, accountInfo =>
            {
                // Available space is clamped at zero: with a limit of 10 and 12 used, the
                // difference is -2 and 0 is reported, while used stays 12.
                long available = accountInfo.storageLimit - accountInfo.usedStorageSize;
                long total = accountInfo.storageLimit;
                long used = accountInfo.usedStorageSize;

                tcs.TrySetResult(new CloudQuota
                                     {
                                         available = available > 0 ? available : 0,
                                         total = total,
                                         used = used
                                     });
            }));
        }

        public CloudCapability GetCapability()
        {
            return CloudCapability.DirectUpload | CloudCapability.EDPDownload;
        }

        public Task<long> GetMaxUploadSize()
        {
            return Task<long>.Factory.StartNewTCS(tcs => MediaFireAPI.GetSystemLimits(this).ContinueWithTCS(tcs, systemLimits =>
            {
                // The largest upload is reported as the API's maxChunkFileSize value.
                tcs.TrySetResult(systemLimits.maxChunkFileSize);
            }));
        }

        /// <summary>
        /// The request is created inside AccessTokenTask, after a valid token is ensured, so it
        /// always carries the current _accessToken.
        /// </summary>
        internal Task<T> HttpExecute<T>(String prefixUrlString, Action<TaskCompletionSource<T>, HttpWebRequest> action)
        {
            return AccessTokenTask<T>(tcs =>
            {
                action(tcs, MediaFireAPI.CreateHttp(prefixUrlString, _accessToken));
            });
        }

        /// <summary>
        /// The downloader is not given the token, but it still goes through AccessTokenTask, so the
        /// call fails as unauthorized when no refresh record is stored.
        /// </summary>
        public Task<T> ExternalDownloaderExecute<T>(String downloadUrlString, Action<TaskCompletionSource<T>, IExternalDownloader> action)
        {
            return AccessTokenTask<T>(tcs =>
            {
                action(tcs, MediaFireAPI.CreateExternalDownloader(downloadUrlString));
            });
        }

        public Task<T> ExternalUploaderExecute<T>(String prefixUrlString, Action<TaskCompletionSource<T>, IExternalUploader> action)
        {
            return AccessTokenTask<T>(tcs =>
            {
                action(tcs, MediaFireAPI.CreateExternalUploader(prefixUrlString, _accessToken));
            });
        }

        /// <summary>
        /// Decides whether the token can be reused. For example, with start 1000 and end 361000: at
        /// TickCount 5000 the differences are 4000 and -356000, so the action runs at once; at
        /// 400000 the second difference is 39000, which is not negative, so a new token is
        /// requested from the stored record before the action runs.
        /// </summary>
        private Task<T> AccessTokenTask<T>(Action<TaskCompletionSource<T>> action)
        {
            return Task<T>.Factory.StartNewTCS(tcs =>
            {
                if (_accessToken != null)
                {
                    int current = Environment.TickCount;
                    if (((current - _tokenValidStart) >= 0) && ((current - _tokenValidEnd) < 0))
                    {
                        AccessTokenExecute<T>(tcs, action);
                        return;
                    }
                }

                SecureStringOperations.MelveRix refreshToken = _authHandler.SecureRefreshToken;
                if (refreshToken == null)
                {
                    // With no token and no stored record there is nothing to refresh from, so the
                    // caller gets an unauthorized error instead of a dialog.
                    tcs.TrySetException(new CloudUnauthorizedAccessException());
                    return;
                }

                SecureStringOperations.MelveRix[] tokens =
                    refreshToken.SplitToTokens(SecureStringOperations.MelveRix.ToMelveRix("|"));

                // The record's parts are passed as email, password, application id and signature,
                // the same four values that LoginWithEmailAndPassword sends.
                MediaFireAPI.GetAccessToken(tokens[0].ToString(), tokens[1], _config.applicationId,
                                            tokens[2].ToString())
                    .ContinueWithTCS(tcs, accessToken =>
                                              {
                                                  _accessToken = accessToken;
                                                  _tokenValidStart = Environment.TickCount;
                                                  _tokenValidEnd = _tokenValidStart + 360000;
                                                  
                                                  AccessTokenExecute<T>(tcs, action);
                                              });
            });
        }

        /// <summary>
        /// Runs the action inside its own inner task source and passes that task's outcome to the
        /// outer tcs through TransferToTCS, so the action only has to complete the source it is
        /// given.
        /// </summary>
        private void AccessTokenExecute<T>(TaskCompletionSource<T> tcs, Action<TaskCompletionSource<T>> action)
        {
            Task<T>.Factory.StartNewTCS(tcs1 => action(tcs1))
                .ContinueWithTCSTask(tcs, task => task.TransferToTCS(tcs));
        }

        /// <summary>
        /// The handler shows the login dialog with LoginWithEmailAndPassword as its login routine;
        /// the record that routine returns is passed to CompleteLogin.
        /// </summary>
        private void ShowAuth(TaskCompletionSource<VoidTaskResult> tcs)
        {
            _authHandler.DialogAuthenticateSecure(LoginWithEmailAndPassword).ContinueWithTCS(tcs, authData =>
            {
                CompleteLogin(tcs, authData);
            });
        }

        private Task<SecureStringOperations.MelveRix> LoginWithEmailAndPassword(SecureStringOperations.MelveRix[] loginData, CancellationToken cancellationToken)
        {
            return Task<SecureStringOperations.MelveRix>.Factory.StartNewTCS(tcs =>
            {
                // The array must be the [email, password] pair that the login form builds; any
                // other shape throws inside the task.
                if (loginData == null || loginData.Length != 2)
                {
                    throw new ArgumentException();
                }

                String email = loginData[0].ToString();
                SecureStringOperations.MelveRix password = loginData[1];
                String signature = String.Empty;
                try
                {
                    // The login form sends the password Base64-encoded, so decoding is tried
                    // first; if decoding throws, the value is hashed as it was given.
                    signature = CalculateSignature(email, password.FromBase64());
                }
                catch
                {
                    signature = CalculateSignature(email, password);
                }
                MediaFireAPI.GetAccessToken(email, password, _config.applicationId, signature)
                    .ContinueWithTCS(
                        tcs,
                        accessToken =>
                        {
                            // Four parts joined by '|': email, password as received, signature and
                            // access token. CompleteLogin reads the token from index 3 and stores
                            // the first three parts.
                            SecureStringOperations.MelveRix authData =
                                SecureStringOperations.MelveRix.MergeTokens(new SecureStringOperations.MelveRix[]
                                                                                   {
                                                                                       SecureStringOperations.MelveRix.ToMelveRix(email),
                                                                                       password,
                                                                                       SecureStringOperations.MelveRix.ToMelveRix(signature),
                                                                                       SecureStringOperations.MelveRix.ToMelveRix(accessToken)
                                                                                   }, SecureStringOperations.MelveRix.ToMelveRix("|"));
                            tcs.SetResult(authData);
                        });
            });
        }

        private void CompleteLogin(TaskCompletionSource<VoidTaskResult> tcs, SecureStringOperations.MelveRix authToken)
        {
            SecureStringOperations.MelveRix[] tokens =
                authToken.SplitToTokens(SecureStringOperations.MelveRix.ToMelveRix("|"));

            _accessToken = tokens[3].ToString();
            _tokenValidStart = Environment.TickCount;
            _tokenValidEnd = _tokenValidStart + 360000;

            
            // The stored record leaves out the access token and keeps only what a later token
            // request needs, read back as tokens[0] to tokens[2].
            SecureStringOperations.MelveRix[] refreshTokens = new[]
                                           {
                                               tokens[0], tokens[1], tokens[2]
                                           };
            _authHandler.SecureRefreshToken = SecureStringOperations.MelveRix.MergeTokens(refreshTokens,
                                                                                             SecureStringOperations.MelveRix
                                                                                                 .ToMelveRix("|"));
            tcs.TrySetResult();
        }

        private String CalculateSignature(String email, SecureStringOperations.MelveRix password)
        {
            // The hash input is email, password, application id and API key joined with no
            // separators, so changing any of them changes the signature.
            String toHash = email + password.ToString() + _config.applicationId + _config.APIKey;
            byte[] sha = ExternalCryptographic.SHA1(Encoding.UTF8.GetBytes(toHash));
            StringBuilder sb = new StringBuilder();
            // Each SHA-1 byte becomes two uppercase hex digits, so 0x0A gives "0A" and the 20-byte
            // hash gives a 40-character signature.
            foreach (byte b in sha)
            {
                sb.Append(b.ToString("X2"));
            }

            return sb.ToString();
        }

        public String GetDomain(ICloudEntry cloudEntry)
        {
            // Returns the host of a fixed upload URL whatever cloudEntry is; the {0} placeholder
            // is in the path, so leaving it unformatted does not change the host.
            return new Uri("https://www.mediafire.com/api/1.5/upload/{0}.php?response_format=json").Host;
        }
    }
}
