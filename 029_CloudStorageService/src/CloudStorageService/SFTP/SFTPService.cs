/*
 * Runs an SFTP connection for the cloud-service interfaces and keeps every login setting in one
 * token of nine fields joined by "|": site, user, password, port, proxy type, proxy host, proxy
 * port, proxy user and proxy password. Login either reuses the token stored in the auth handler or
 * opens a dialog that calls LoginWithArguments, which connects and builds the token; CompleteLogin
 * parses a token into the fields and stores it back. GetSftpClient and AccessTokenTask reconnect
 * on demand through LoginSilent, which fails at once when no token is stored. Only entry names and
 * file download are offered; trash and quota calls throw NotSupportedException.
 */
using System;
using System.Security;
using Renci.SshNet;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;
using SecureStringOperations;

namespace CloudStorageService.SFTP
{
    internal class SFTPService : ICloudService, IEDPService
    {
        /// <summary>
        /// Standard SSH port; Logout resets _port to it.
        /// </summary>
        private const int defaultPort = 22;


        private readonly IAuthHandler _authHandler;

        /// <summary>
        /// Cached connection, replaced by the client from each successful SFTPAPI.Login.
        /// </summary>
        private SftpClient _sftpClient;
        internal string _ftpSite;
        internal string _username;
        internal MelveRix _password;
        internal int _port = defaultPort;
        internal ProxyTypes _proxyType;
        internal string _proxyHost = string.Empty;
        internal int _proxyPort;
        internal string _proxyUserName = string.Empty;
        internal MelveRix _proxyPassword = new MelveRix(new SecureString());


        public SFTPService(IAuthHandler authHandler)
        {
            _authHandler = authHandler;
            _username = string.Empty;
            // _password stays null until a login assigns it.
            _password = null;
        }


        /// <summary>
        /// Returns the cached client while it is connected; otherwise it first runs LoginSilent,
        /// which faults with CloudUnauthorizedAccessException when no token is stored.
        /// </summary>
        internal Task<SftpClient> GetSftpClient()
        {
            return Task<SftpClient>.Factory.StartNewTCS(tcs =>
            {
                if (_sftpClient == null || !_sftpClient.IsConnected)
                    LoginSilent().ContinueWithTCS(tcs, () => tcs.TrySetResult(_sftpClient));
                else
                    tcs.TrySetResult(_sftpClient);
            });
        }


        public Task Login()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                MelveRix refreshToken = _authHandler.SecureRefreshToken;
                if (refreshToken != null)
                {
                    // The indices 0 to 8 depend on the field order used by MergeTokens in
                    // LoginWithArguments, so no field may contain "|". An extra separator would
                    // shift every later index.
                    MelveRix[] loginData = refreshToken.SplitToTokens(MelveRix.ToMelveRix("|"));
                    string ftpSite = loginData[0].ToString();
                    string username = loginData[1].ToString();
                    // The token keeps the password as produced by FromBase64, so ToBase64 is
                    // applied before it is passed to SFTPAPI.Login.
                    MelveRix password = loginData[2].ToBase64();
                    // int.Parse throws if the port field is not numeric.
                    int port = int.Parse(loginData[3].ToString());
                    ProxyTypes proxyType = (ProxyTypes)int.Parse(loginData[4].ToString());
                    string proxyHost = loginData[5].ToString();
                    int proxyPort = int.Parse(loginData[6].ToString());
                    string proxyUserName = loginData[7].ToString();
                    MelveRix proxyPassword = loginData[8];

                    // The fields are assigned only inside the continuation, after SFTPAPI.Login
                    // hands back the client.
                    SFTPAPI.Login(ftpSite, username, password, port, proxyType, proxyHost, proxyPort, proxyUserName, proxyPassword).ContinueWithTCS(tcs, (sftpClient) =>
                    {
                        _sftpClient = sftpClient;
                        _ftpSite = ftpSite;
                        _username = username;
                        _password = password;
                        _port = port;
                        _proxyType = proxyType;
                        _proxyHost = proxyHost;
                        _proxyPort = proxyPort;
                        _proxyUserName = proxyUserName;
                        _proxyPassword = proxyPassword;
                        tcs.TrySetResult();
                    });
                }
                else
                {
                    // With no stored token, the dialog calls LoginWithArguments with the entered
                    // values, and the token it returns goes to CompleteLogin, which saves it in
                    // the auth handler.
                    _authHandler.DialogAuthenticateSecure(this.LoginWithArguments).ContinueWithTCS(tcs, (authData) => CompleteLogin(tcs, authData));
                }
            });
        }

        /// <summary>
        /// The dialog supplies the fields in the same nine-slot order as the token. Here the
        /// password at index 2 is used as given, without a ToBase64 conversion.
        /// </summary>
        private Task<MelveRix> LoginWithArguments(MelveRix[] loginData, CancellationToken cancellationToken)
        {
            string ftpSite = loginData[0].ToString();
            string username = loginData[1].ToString();
            MelveRix password = loginData[2];
            int port = int.Parse(loginData[3].ToString());
            ProxyTypes proxyType = (ProxyTypes)int.Parse(loginData[4].ToString());
            string proxyHost = loginData[5].ToString();
            int proxyPort = int.Parse(loginData[6].ToString());
            string proxyUserName = loginData[7].ToString();
            MelveRix proxyPassword = loginData[8];

            // A null proxy password is replaced with an empty one, so MergeTokens always receives
            // nine non-null parts.
            if (proxyPassword == null)
            {
                proxyPassword = new MelveRix(new SecureString());
            }
            return Task<MelveRix>.Factory.StartNewTCS(tcs =>
            {
                SFTPAPI.Login(ftpSite, username, password, port, proxyType, proxyHost, proxyPort, proxyUserName, proxyPassword).ContinueWithTCS(tcs, (sftpClient) =>
                {
                    _sftpClient = sftpClient;
                    _ftpSite = ftpSite;
                    _username = username;
                    _password = password;
                    _port = port;
                    _proxyType = proxyType;
                    _proxyHost = proxyHost;
                    _proxyPort = proxyPort;
                    _proxyUserName = proxyUserName;
                    _proxyPassword = proxyPassword;

                    // The order here defines the indices read by Login, LoginSilent, CompleteLogin
                    // and GetAccountInfo. The password is stored after FromBase64, and the readers
                    // convert it back.
                    MelveRix refreshToken = MelveRix.MergeTokens(new MelveRix[] {
                            MelveRix.ToMelveRix(ftpSite),
                            MelveRix.ToMelveRix(_username),
                            _password.FromBase64(),
                            MelveRix.ToMelveRix(_port.ToString()),
                            MelveRix.ToMelveRix(((int)_proxyType).ToString()),
                            MelveRix.ToMelveRix(_proxyHost),
                            MelveRix.ToMelveRix(_proxyPort.ToString()),
                            MelveRix.ToMelveRix(_proxyUserName),
                            _proxyPassword }, MelveRix.ToMelveRix("|"));
                    tcs.TrySetResult(refreshToken);
                });
            });
        }

        /// <summary>
        /// Copies the nine token fields into the service and persists the token. The password at
        /// index 2 is assigned without conversion.
        /// </summary>
        private void CompleteLogin(TaskCompletionSource<VoidTaskResult> tcs, MelveRix refreshToken)
        {
            MelveRix[] loginData = refreshToken.SplitToTokens(MelveRix.ToMelveRix("|"));
            _ftpSite = loginData[0].ToString();
            _username = loginData[1].ToString();
            _password = loginData[2];
            _port = int.Parse(loginData[3].ToString());
            _proxyType = (ProxyTypes)int.Parse(loginData[4].ToString());
            _proxyHost = loginData[5].ToString();
            _proxyPort = int.Parse(loginData[6].ToString());
            _proxyUserName = loginData[7].ToString();
            _proxyPassword = loginData[8];
            _authHandler.SecureRefreshToken = refreshToken;
            tcs.TrySetResult();
        }

        /// <summary>
        /// After a successful connection, CompleteLogin reassigns the fields from the same token
        /// and writes the token back to the auth handler before the task completes.
        /// </summary>
        private Task LoginSilent()
        {
            MelveRix refreshToken = _authHandler.SecureRefreshToken;
            if (refreshToken == null)
                return Task.Factory.FaultedTask(new CloudUnauthorizedAccessException());
            return Task.Factory.StartNewTCS(tcs =>
            {
                MelveRix[] loginData = refreshToken.SplitToTokens(MelveRix.ToMelveRix("|"));
                string ftpSite = loginData[0].ToString();
                string username = loginData[1].ToString();
                MelveRix password = loginData[2].ToBase64();
                int port = int.Parse(loginData[3].ToString());
                ProxyTypes proxyType = (ProxyTypes)int.Parse(loginData[4].ToString());
                string proxyHost = loginData[5].ToString();
                int proxyPort = int.Parse(loginData[6].ToString());
                string proxyUserName = loginData[7].ToString();
                MelveRix proxyPassword = loginData[8];
                SFTPAPI.Login(ftpSite, username, password, port, proxyType, proxyHost, proxyPort, proxyUserName, proxyPassword).ContinueWithTCS(tcs, (sftpClient) =>
                {
                    _sftpClient = sftpClient;
                    _ftpSite = ftpSite;
                    _username = username;
                    _password = password;
                    _port = port;
                    _proxyType = proxyType;
                    _proxyHost = proxyHost;
                    _proxyPort = proxyPort;
                    _proxyUserName = proxyUserName;
                    _proxyPassword = proxyPassword;
                    CompleteLogin(tcs, refreshToken);
                });
            });
        }

        /// <summary>
        /// Clearing _ftpSite makes AccessTokenTask call LoginSilent. Because the token is also
        /// cleared, that call faults until Login runs again. Proxy fields keep their values.
        /// </summary>
        public Task Logout()
        {
            _ftpSite = null;
            _username = string.Empty;
            _password = null;
            _port = defaultPort;
            _authHandler.SecureRefreshToken = null;
            _sftpClient?.Disconnect();
            _sftpClient?.Dispose();
            return Task.Factory.CompletedTask();
        }

        /// <summary>
        /// A null _ftpSite is taken to mean "not logged in". The action receives the site and the
        /// stored token after any silent login finishes.
        /// </summary>
        private Task<T> AccessTokenTask<T>(Func<string, MelveRix, T> action)
        {
            return Task<T>.Factory.StartNewTCS(tcs =>
            {
                if (_ftpSite == null)
                {
                    LoginSilent().ContinueWithTCS(tcs, () => tcs.TrySetResult(action(_ftpSite, _authHandler.SecureRefreshToken)));
                }
                else
                    tcs.TrySetResult(action(_ftpSite, _authHandler.SecureRefreshToken));
            });
        }

        public CloudCapability GetCapability()
        {
            return CloudCapability.EntryName | CloudCapability.FileDownload;
        }

        public KnownFolderKey SupportedFolders { get { return KnownFolderKey.None; } }

        public bool IsEmptyTrashSupport {  get { return false; } }
        public Task EmptyTrash()
        {
            throw new NotSupportedException();
        }

        public bool SupportGetTrashedItems { get { return false; } }
        public Task<ICloudEntry[]> GetTrashedItems(CancellationToken cancellationToken = default)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The user and port are read from token slots 1 and 3. With user "admin", site "host1" and
        /// port "22", userId becomes "admin@host1:22".
        /// </summary>
        public Task<CloudAccountInfo> GetAccountInfo()
        {
            return AccessTokenTask((ftpSite, refreshToken) =>
            {
                MelveRix[] loginData = refreshToken.SplitToTokens(MelveRix.ToMelveRix("|"));

                string userId = loginData[1].ToString();
                string port = loginData[3].ToString();

                return new CloudAccountInfo
                {
                    userName = userId,
                    email = string.Empty,
                    countryId = string.Empty,
                    groupName = string.Empty,
                    userId = userId + "@" + ftpSite + ":" + port,
                    accountType = string.Empty,
                };

            });
        }

        public Task<ICloudFolder> GetKnownFolder(KnownFolderKey key)
        {
            switch (key)
            {
                case KnownFolderKey.Root:
                case KnownFolderKey.DeviceRoot:
                case KnownFolderKey.Sync:
                    // An empty path id stands for the root, and all three supported keys map to
                    // it.
                    return Task<ICloudFolder>.Factory.CompletedTask(new SFTPFolder(string.Empty, this));
                default:
                    throw new ArgumentOutOfRangeException(nameof(key), key, "Not supported KnownFolderKey");
            }
        }

        /// <summary>
        /// Builds the entry from the id alone, without contacting the server; the name argument is
        /// ignored.
        /// </summary>
        public ICloudFile GetFileById(string fileId, string filename = null)
        {
            return new SFTPFile(fileId, this);
        }

        public ICloudFolder GetFolderById(string folderId, string foldername = null)
        {
            return new SFTPFolder(folderId, this);
        }

        public Task<CloudQuota> GetQuota()
        {
            throw new NotSupportedException();
        }

        public Task<long> GetMaxUploadSize()
        {
            // No upload size limit is reported, so the maximum long value is returned.
            return Task<long>.Factory.CompletedTask(long.MaxValue);
        }

        /// <summary>
        /// _ftpSite is the host name the client connects to, so it is the domain as it is.
        /// </summary>
        public string GetDomain(ICloudEntry cloudEntry)
        {
            // Before any login, or after Logout sets _ftpSite to null, this returns an empty
            // string; cloudEntry is not consulted.
            if (!string.IsNullOrEmpty(_ftpSite))
                return _ftpSite;
            else
                return string.Empty;
        }

    }
}
