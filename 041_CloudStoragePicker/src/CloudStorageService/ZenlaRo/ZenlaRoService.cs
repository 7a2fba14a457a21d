/*
 * Implements a cloud service client that signs in with email and password through ZenlaRoAPI and
 * runs API calls under a cached access token. The stored refresh token is a '|'-joined string of
 * eight fields: email, password, access token, account type, language, version, registration type
 * and source. The dialog login returns one more field, the expiry timestamp, which CompleteLogin
 * removes before storing. Login, AccessTokenTask and the dialog path all call CreateAuthorization
 * and then GetAccountType before saving the token, its validity window and the rebuilt refresh
 * string. HttpExecute goes through AccessTokenTask, so a missing or expired token is renewed
 * before a request is built.
 */
using Newtonsoft.Json;
using SecureStringOperations;
using System;
using System.Net;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using CloudStorageService;
using CloudStorageService.ZenlaRo;
using CloudStorageService.GoogleDrive;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Threading;
using CloudStorageService.OneDrive;
using ExternalManager;

namespace CloudStorageService.ZenlaRo
{
    class ZenlaRoService : ICloudService, ICloudTrackingShareService, ICloudReShareService, IEDPService
    {
        /// <summary>
        /// Source identifier used until a stored refresh token or dialog login data replaces _src.
        /// </summary>
        const string DefaultSrc = "ZenlaroV3";
        const string SrcId = "YOUR-SRC-ID";
        /// <summary>
        /// Used whenever the refresh data has no registration type.
        /// </summary>
        const string DefaultAppVersion = "18.5.0.100851-EN-PRO";
        /// <summary>
        /// Filled with version, language and registration type in that order; for example "2.0",
        /// "FR" and "STD" give "2.0-FR-STD".
        /// </summary>
        const string AppVersionFormat = "{0}-{1}-{2}";

        readonly IAuthHandler _authHandler;

        /// <summary>
        /// Shared mutable state that CreateAuthorization, CalueteAuthKey and TrackingShared read,
        /// and that ParseRefreshToken and LoginWithEmailAndPassword overwrite.
        /// </summary>
        string _src;
        /// <summary>
        /// CalueteAuthKey clones this array before converting it, so the conversion never works on
        /// this instance.
        /// </summary>
        private readonly char[] ZenlaRoSecret = new char[] {
            'Y', 'O', 'U', 'R', '-', 'S', 'E', 'C', 'R', 'E',
            'T'
        };

        /// <summary>
        /// The cached token is reused only while DateTime.Now lies in the half-open range from
        /// _tokenValidStart to _tokenValidEnd.
        /// </summary>
        string _accessToken;
        DateTime _tokenValidStart;
        DateTime _tokenValidEnd;
        public ZenlaRoService(IAuthHandler authHandler)
        {
            _authHandler = authHandler;
            _src = DefaultSrc;
        }

        public KnownFolderKey SupportedFolders
        {
            get
            {
                // Returns the enum's zero value.
                return 0;
            }
        }
        internal string Src => _src;
        internal string AccessToken => _accessToken;

        /// <summary>
        /// Callers should check these false flags, since EmptyTrash and GetTrashedItems throw
        /// NotSupportedException.
        /// </summary>
        public bool IsEmptyTrashSupport => false;

        public Task EmptyTrash()
        {
            throw new NotSupportedException();
        }

        public bool SupportGetTrashedItems => false;

        public Task<ICloudEntry[]> GetTrashedItems(CancellationToken cancellationToken = default)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only an eight-part token (the stored layout) supplies language, version, registration
        /// type and source. A shorter array leaves the three strings null, which makes
        /// CreateAuthorization use DefaultAppVersion, and keeps the current _src. Parts 2 and 3 are
        /// ignored because a new authorization replaces them.
        /// </summary>
        RefreshTokenInfo ParseRefreshToken(SecureString[] refreshToken)
        {
            string language = null;
            string version = null;
            string regType = null;
            if (refreshToken.Length == 8)
            {
                language = SecureStringOperations.ConvertSecureStringToString(refreshToken[4]);
                version = SecureStringOperations.ConvertSecureStringToString(refreshToken[5]);
                regType = SecureStringOperations.ConvertSecureStringToString(refreshToken[6]);
                // Side effect: a stored refresh token redirects every later authorization and auth
                // key to its own source.
                _src = SecureStringOperations.ConvertSecureStringToString(refreshToken[7]);
            }
            return new RefreshTokenInfo {
                email = new MelveRix(refreshToken[0]),
                password = new MelveRix(refreshToken[1]),
                language = language,
                version = version,
                regType = regType
            };
        }

        /// <summary>
        /// With no stored refresh token the credential dialog opens at once. Otherwise a silent
        /// re-authorization is tried: if it faults, the dialog opens; if it is cancelled, the task
        /// is cancelled.
        /// </summary>
        public Task Login()
        {
            return Task.Factory.StartNewTCS(
                tcs =>
                {
                    // ShowAuth is reached only through this wrapper, both when nothing is stored
                    // and when silent re-authorization faults.
                    Action<TaskCompletionSource<VoidTaskResult>> showAuthAction = SynchronizationContextDispatcher.CreateAction((TaskCompletionSource<VoidTaskResult> t) => ShowAuth(t));
                    string refreshToken = _authHandler.RefreshToken;
                    if (refreshToken != null)
                    {
                        // Each '|' part becomes a SecureString; a token saved by an earlier login
                        // yields eight parts.
                        var tokens = refreshToken.Split('|')
                                                 .Select(SecureStringOperations.ConvertToSecureString).ToArray();
                        RefreshTokenInfo refreshTokenInfo = ParseRefreshToken(tokens);
                        CreateAuthorization(refreshTokenInfo).ContinueWithTCSTask(tcs, task =>
                        {
                            switch (task.Status)
                            {
                                case TaskStatus.RanToCompletion:
                                    string accessToken;
                                    var info = task.Result;
                                    accessToken = info.accessToken;
                                    // Token, window and refresh string are saved only after the
                                    // account type lookup succeeds, so a failure there leaves the
                                    // earlier state in place.
                                    GetAccountType(accessToken).ContinueWithTCS(tcs, accountType =>
                                    {
                                        _accessToken = accessToken;
                                        _tokenValidStart = DateTime.Now;
                                        // The expiry string is parsed with the current culture.
                                        _tokenValidEnd = DateTime.Parse(info.expiresTimestamp);
                                        // Rebuilds the eight-field layout, putting the new access
                                        // token in field 2 and the fresh account type in field 3.
                                        _authHandler.RefreshToken = String.Join("|", new string[]
                                        {
                                            refreshTokenInfo.email.ToString(),
                                            refreshTokenInfo.password.ToString(),
                                            _accessToken,
                                            accountType,
                                            refreshTokenInfo.language, 
                                            refreshTokenInfo.version, 
                                            refreshTokenInfo.regType,
                                            _src
                                        });
                                        tcs.TrySetResult();
                                    });
                                    break;
                                case TaskStatus.Faulted:
                                    Exception ex = task.Exception;
                                    // A failed silent re-authorization falls back to the
                                    // credential dialog instead of faulting the Login task.
                                    showAuthAction(tcs);
                                    break;
                                case TaskStatus.Canceled:
                                    tcs.TrySetCanceled();
                                    break;
                                // Any other status leaves tcs unresolved.
                                default:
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

        public Task Logout()
        {
            return Task.Factory.StartNewTCS(
                tcs =>
                {
                    // Local state is cleared after the server call finishes, whatever its outcome,
                    // and the returned task succeeds even when the logout request faulted.
                    ZenlaRoAPI.Logout(this).ContinueWith(task =>
                    {
                        _authHandler.RefreshToken = null;
                        _accessToken = null;
                        _tokenValidStart = new DateTime();
                        _tokenValidEnd = new DateTime();
                        if (task.Status == TaskStatus.Faulted)
                        {
                            Exception ex = task.Exception;
                        }
                        tcs.TrySetResult();
                    });
                });
        }

        void ShowAuth(TaskCompletionSource<VoidTaskResult> tcs)
        {
            // The dialog gets LoginWithEmailAndPassword as its callback, and the string that
            // callback produces goes to CompleteLogin.
            _authHandler.DialogAuthenticate(LoginWithEmailAndPassword)
                        .ContinueWithTCS(tcs, authData =>
                        {
                            CompleteLogin(tcs, authData);
                        });
        }

        private Task<string> LoginWithEmailAndPassword(string[] loginData, CancellationToken cancellationToken)
        {
            return Task<string>.Factory.StartNewTCS(
              tcs =>
              {
                  // Expects exactly six fields: email, password, language, version, registration
                  // type and source. Any other count throws ArgumentException inside the task.
                  if (loginData == null || loginData.Length != 6)
                  {
                      throw new ArgumentException();
                  }
                  var param = loginData.Select(MelveRix.ToMelveRix).ToArray();
                  var refreshTokenInfo = new RefreshTokenInfo {
                      email = param[0],
                      password = param[1],
                      language = param[2].ToString(),
                      version = param[3].ToString(),
                      regType = param[4].ToString()
                  };
                  // Set before CreateAuthorization because both the server info request and the
                  // auth key use _src.
                  _src = param[5].ToString();
                  CreateAuthorization(refreshTokenInfo).ContinueWithTCS(tcs, authInfo =>
                  {
                      GetAccountType(authInfo.accessToken).ContinueWithTCS(tcs, accountType =>
                      {
                          // Nine fields: the eight stored fields plus the expiry timestamp, which
                          // CompleteLogin needs.
                          tcs.TrySetResult(string.Join("|", new string[]
                          {
                          refreshTokenInfo.email.ToString(),
                          refreshTokenInfo.password.ToString(),
                          authInfo.accessToken,
                          accountType,
                          refreshTokenInfo.language,
                          refreshTokenInfo.version,
                          refreshTokenInfo.regType,
                          _src,
                          authInfo.expiresTimestamp
                          }));
                      });
                  });
              });
        }

        /// <summary>
        /// Takes the nine-field string from LoginWithEmailAndPassword. Field 8 sets the end of the
        /// validity window and is left out of the stored refresh token, so the stored form keeps
        /// the eight-field layout that ParseRefreshToken reads.
        /// </summary>
        void CompleteLogin(TaskCompletionSource<VoidTaskResult> tcs, string authToken)
        {
            string[] tokens = authToken.Split('|');

            _accessToken = tokens[2];
            _tokenValidStart = DateTime.Now;
            _tokenValidEnd = DateTime.Parse(tokens[8]);

            _authHandler.RefreshToken = String.Join("|", new string[]
            {
                tokens[0],
                tokens[1],
                tokens[2],
                tokens[3],
                tokens[4],
                tokens[5],
                tokens[6],
                tokens[7],
            });

            tcs.TrySetResult();
        }

        internal Task<T> HttpExecute<T>(string prefixUrlString, Action<TaskCompletionSource<T>, HttpWebRequest> action)
        {
            return AccessTokenTask<T>(
              tcs =>
              {
                  // The request is created inside the AccessTokenTask callback, so it carries the
                  // token as it stands after any renewal.
                  action(tcs, ZenlaRoAPI.CreateHttp(prefixUrlString, _accessToken));
              });
        }

        /// <summary>
        /// Runs action with the cached token if it is still in its window. Otherwise it
        /// re-authorizes from the stored refresh token first. With nothing stored, it fails with
        /// CloudUnauthorizedAccessException.
        /// </summary>
        Task<T> AccessTokenTask<T>(Action<TaskCompletionSource<T>> action)
        {
            return Task<T>.Factory.StartNewTCS(tcs =>
            {
                if (_accessToken != null)
                {
                    var now = DateTime.Now;
                    // Start <= now < end. With a window from 10:00 to 11:00, a call at 10:59
                    // reuses the token and a call at 11:00 renews it.
                    if (now.Ticks - _tokenValidStart.Ticks >= 0 && now.Ticks - _tokenValidEnd.Ticks < 0)
                    {
                        AccessTokenExecute(tcs, action);
                        return;
                    }
                }

                string refreshToken = _authHandler.RefreshToken;
                if (refreshToken == null)
                {
                    tcs.TrySetException(new CloudUnauthorizedAccessException());
                    return;
                }

                var tokens = refreshToken.Split('|')
                                         .Select(SecureStringOperations.ConvertToSecureString).ToArray();
                // Can also replace _src with the stored source before CreateAuthorization reads
                // it.
                RefreshTokenInfo refreshTokenInfo = ParseRefreshToken(tokens);
                CreateAuthorization(refreshTokenInfo).ContinueWithTCS(tcs, authInfo =>
                {
                    string accessToken = authInfo.accessToken;
                    GetAccountType(accessToken).ContinueWithTCS(tcs, accountType =>
                    {
                        _accessToken = accessToken;
                        _tokenValidStart = DateTime.Now;
                        _tokenValidEnd = DateTime.Parse(authInfo.expiresTimestamp);
                        _authHandler.RefreshToken = String.Join("|", new string[]
                        {
                            refreshTokenInfo.email.ToString(),
                            refreshTokenInfo.password.ToString(),
                            _accessToken,
                            accountType,
                            refreshTokenInfo.language,
                            refreshTokenInfo.version,
                            refreshTokenInfo.regType,
                            _src
                        });
                        // Runs only after the new token and refresh string are stored, so the
                        // action and any HttpExecute request see the renewed token.
                        AccessTokenExecute(tcs, action);
                    });
                });
            });
        }

        /// <summary>
        /// Runs action against an inner completion source, and TransferToTCS passes that task's
        /// outcome to the caller's tcs.
        /// </summary>
        void AccessTokenExecute<T>(TaskCompletionSource<T> tcs, Action<TaskCompletionSource<T>> action)
        {
            Task<T>.Factory.StartNewTCS(tcs1 =>
            {
                action(tcs1);
            }).ContinueWithTCSTask(tcs, task =>
                task.TransferToTCS(tcs));
        }

        /// <summary>
        /// Fetches server info for the current _src and derives the auth key from the password and
        /// the server time. It then logs in with the email and the app version, and that login's
        /// outcome completes the returned task.
        /// </summary>
        Task<AuthorizationInfo> CreateAuthorization(RefreshTokenInfo zenlaroRefreshToken)
        {
            return Task<AuthorizationInfo>.Factory.StartNewTCS(
                tcs =>
                {
                    ZenlaRoAPI.GetServerInfo(_src, SrcId).ContinueWithTCS(tcs, serverinfo =>
                    {
                        string authKey = CalueteAuthKey(zenlaroRefreshToken.password.ToString(), serverinfo.serverTime);
                        string appVersion = zenlaroRefreshToken.regType == null ? DefaultAppVersion :
                            string.Format(AppVersionFormat, zenlaroRefreshToken.version, zenlaroRefreshToken.language, zenlaroRefreshToken.regType);
                        ZenlaRoAPI.Login(_src, SrcId, authKey, zenlaroRefreshToken.email.ToString(), appVersion).CompleteWithTCS(tcs);
                    });
                }
            );
        }

        /// <summary>
        /// Takes the token as an argument because the callers run it before the new token is stored
        /// in _accessToken.
        /// </summary>
        Task<string> GetAccountType(string accessToken)
        {
            return Task<string>.Factory.StartNewTCS(tcs =>
            {
                ZenlaRoAPI.GetUserInfo(accessToken).ContinueWithTCS(tcs, userInfo =>
                {
                    tcs.TrySetResult(userInfo.accountType);
                });
            });
        }

        /// <summary>
        /// Returns the lowercase hex HMAC_MD5 of _src, SrcId, the password and the server time to
        /// the minute, merged with the ZenlaRoSecret characters.
        /// </summary>
        string CalueteAuthKey(string pwd, string serverTime)
        {
            // Base64 Decode
            try
            {
                // A password that is valid Base64 is decoded as UTF-8 text; any other password is
                // used as given.
                byte[] bytes = Convert.FromBase64String(pwd);
                pwd = Encoding.UTF8.GetString(bytes);
            }
            catch
            {
            }

            // Seconds are dropped, so a server time of 14:07:59 contributes its date followed by
            // "-14:07" in invariant format.
            string timestamp = Convert.ToDateTime(serverTime, CultureInfo.InvariantCulture).ToString("yyyy-MM-dd-HH:mm", CultureInfo.InvariantCulture);
            var tokenSrc = (_src + SrcId + pwd + timestamp).ToMelveRix();
            var tokenSecret = MelveRix.CharArrayToMelveRix((char[])ZenlaRoSecret.Clone());

            // The merge uses an empty separator, so the two parts join directly.
            var source = MelveRix.MergeTokens(new[] { tokenSrc, tokenSecret }, string.Empty.ToMelveRix());
            var msgSource = source.ToUTF8ByteArray();
            var hashedBytes = ExternalCryptographic.HMAC_MD5(msgSource);
            var hash = new StringBuilder();
            foreach (var hashedByte in hashedBytes)
            {
                // "x2" writes each byte as two lowercase hex digits; for example 0x0A becomes
                // "0a".
                hash.Append(hashedByte.ToString("x2"));
            }
            // Both byte buffers are zeroed once the hex string is built.
            Array.Clear(hashedBytes, 0, hashedBytes.Length);
            Array.Clear(msgSource, 0, msgSource.Length);
            return hash.ToString();
        }

        public Task<CloudAccountInfo> GetAccountInfo()
        {
            return Task<CloudAccountInfo>.Factory.StartNewTCS(tcs =>
            {
                ZenlaRoAPI.GetUserInfo(this).ContinueWithTCS(tcs, info =>
                {
                    // Only email and accountType come from the server, and a null email becomes an
                    // empty string.
                    tcs.SetResult(new CloudAccountInfo
                    {
                        userName = String.Empty,
                        email = info.email ?? String.Empty,
                        countryId = String.Empty,
                        groupName = String.Empty,
                        userId = String.Empty,
                        accountType = info.accountType
                    });
                });
            });
        }

        public Task<ICloudFolder> GetKnownFolder(KnownFolderKey key)
        {
            return GetKnownFolder(key, isSharedFiles: false);
        }

        public ICloudFile GetFileById(string fileId, string filename = null)
        {
            return new ZenlaRoFile(fileId, filename, this);
        }

        public ICloudFolder GetFolderById(string folderId, string foldername = null)
        {
            return new ZenlaRoFolder(folderId, this);
        }

        public Task<CloudQuota> GetQuota()
        {
            return Task<CloudQuota>.Factory.StartNewTCS(tcs =>
            {
                ZenlaRoAPI.GetUserInfo(this).ContinueWithTCS(tcs, info =>
                {
                    // Starts with the account's own free space. Any sharing-enabled service with
                    // more free space replaces available and total, while used stays the
                    // account's. Example: account total 100 and used 60 give available 40; a
                    // sharing service with 500 total and 100 used then gives available 400, total
                    // 500, used 60.
                    var services = info.cloudStorage.services;
                    long available = info.totalSpace - info.usedSpace;
                    long total = info.totalSpace;
                    foreach (Service s in services)
                    {
                        if (s.sharingEnabled)
                        {
                            long newAvailable = s.totalSpace - s.usedSpace;
                            if (newAvailable > available)
                            {
                                available = newAvailable;
                                total = s.totalSpace;
                            }
                        }
                    }
                    tcs.TrySetResult(new CloudQuota
                    {
                        available = available,
                        total = total,
                        used = info.usedSpace
                    });
                });
            });
        }

        public Task<long> GetMaxUploadSize()
        {
            return Task<long>.Factory.StartNewTCS(tcs =>
            {
                ZenlaRoAPI.GetUserInfo(this).ContinueWithTCS(tcs, info =>
                {
                    tcs.TrySetResult(info.maxUpload);
                });
            });
        }

        public CloudCapability GetCapability()
        {
            return CloudCapability.SharingEnabled;
        }

        public Task<Dictionary<string, string>> GetServerInfo(string src, string release, string build)
        {
            return Task<Dictionary<string, string>>.Factory.StartNewTCS(tcs =>
            {
                // Uses the caller's src rather than _src and asks for the string list, which
                // becomes the result.
                ZenlaRoAPI.GetServerInfo(src, SrcId, isRequestStringList: true, release, build).ContinueWithTCS(tcs, result =>
                {
                    tcs.TrySetResult(result.stringList);
                });
            });
        }

        public Task<Uri> TrackingShared(Uri uri, string authId, string fileId, string createdTime, string modifiedTime, string name, long size, string appName, string typeName)
        {
            return Task<Uri>.Factory.StartNewTCS(tcs =>
            {
                // authId is "id|userId". The first part must parse as an int for PickerId, and a
                // non-numeric first part or a missing second part throws inside the task.
                var authParts = authId.Split('|');
                PickerId id = (PickerId)Convert.ToInt32(authParts[0]);
                string userId = authParts[1];

                ZenlaRoAPI.TrackingShared(this, Src, uri, id, userId, fileId, createdTime, modifiedTime, name, size, appName, typeName).CompleteWithTCS(tcs);
            });
        }

        public Task<ICloudFolder> GetKnownFolder(KnownFolderKey key, bool isSharedFiles)
        {
            ICloudFolder folder;
            switch (key)
            {
                // ZenlaRo doesn't care the folder key
                case KnownFolderKey.Documents:
                case KnownFolderKey.Other:
                    // Both keys lead to the same root, and isSharedFiles picks the folder id
                    // "SharedFiles" over "ZenlaRo".
                    folder = new ZenlaRoFolder(isSharedFiles ? "SharedFiles" : "ZenlaRo", this);
                    break;
                default:
                    // Thrown directly by this method, before any task is returned.
                    throw new ArgumentOutOfRangeException("key", key, "Not supported KnownFolderKey");
            }

            return Task<ICloudFolder>.Factory.CompletedTask(folder);

        }

        public string GetDomain(ICloudEntry cloudEntry)
        {
            // The host comes from a fixed upload URL, so every entry yields the same domain.
            Uri uri = new Uri("https://www.fileshare.example/api/v3/item/upload");
            return uri.Host;
        }

        public Task<Uri> GetShortLink(string originalUrl)
        {
            return ZenlaRoAPI.ShortenUrl(this, originalUrl);
        }
    }
}
