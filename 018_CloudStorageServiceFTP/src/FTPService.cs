using System;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using SecureStringOperations;

namespace CloudStorageService.FTP
{
    /// <summary>
    /// An FTP account. It signs in like the SFTP service: the login dialog's nine values (site,
    /// user, password, port, proxy type, proxy host, proxy port, proxy user, proxy password) are
    /// checked against the server and kept as the account's token. Entries are addressed by their
    /// path below the login folder; the empty id is that folder.
    /// </summary>
    internal class FTPService : ICloudService, IEDPService
    {
        private const int defaultPort = 21;

        private readonly IAuthHandler _authHandler;

        internal string _ftpSite;
        internal string _username;
        internal MelveRix _password;
        internal int _port = defaultPort;
        internal int _proxyType;
        internal string _proxyHost = string.Empty;
        internal int _proxyPort;
        internal string _proxyUserName = string.Empty;
        internal MelveRix _proxyPassword = new MelveRix(new SecureString());

        public FTPService(IAuthHandler authHandler)
        {
            _authHandler = authHandler;
            _username = string.Empty;
            _password = null;
        }

        /// <summary>
        /// Reconnects from the stored token when there is one; otherwise shows the sign-in dialog,
        /// whose values are checked by LoginWithArguments, and stores the token it returns.
        /// </summary>
        public Task Login()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                MelveRix refreshToken = _authHandler.SecureRefreshToken;
                if (refreshToken != null)
                    LoginSilent().CompleteWithTCS(tcs);
                else
                    _authHandler.DialogAuthenticateSecure(this.LoginWithArguments).ContinueWithTCS(tcs, (authData) => CompleteLogin(tcs, authData));
            });
        }

        /// <summary>
        /// Takes the nine values in token order (passwords Base64-encoded), signs in to the server
        /// and returns them merged into a token, the passwords kept plain as the SFTP token keeps them.
        /// </summary>
        private Task<MelveRix> LoginWithArguments(MelveRix[] loginData, CancellationToken cancellationToken)
        {
            return Task<MelveRix>.Factory.StartNewTCS(tcs =>
            {
                SetFields(loginData, loginData[2]);
                if (_proxyPassword == null)
                    _proxyPassword = new MelveRix(new SecureString());
                FTPAPI.Login(this).ContinueWithTCS(tcs, () =>
                {
                    MelveRix refreshToken = MelveRix.MergeTokens(new MelveRix[] {
                            MelveRix.ToMelveRix(_ftpSite),
                            MelveRix.ToMelveRix(_username),
                            _password.FromBase64(),
                            MelveRix.ToMelveRix(_port.ToString()),
                            MelveRix.ToMelveRix(_proxyType.ToString()),
                            MelveRix.ToMelveRix(_proxyHost),
                            MelveRix.ToMelveRix(_proxyPort.ToString()),
                            MelveRix.ToMelveRix(_proxyUserName),
                            _proxyPassword }, MelveRix.ToMelveRix("|"));
                    tcs.TrySetResult(refreshToken);
                });
            });
        }

        private void CompleteLogin(TaskCompletionSource<VoidTaskResult> tcs, MelveRix refreshToken)
        {
            _authHandler.SecureRefreshToken = refreshToken;
            tcs.TrySetResult();
        }

        private void SetFields(MelveRix[] loginData, MelveRix password)
        {
            _ftpSite = loginData[0].ToString();
            _username = loginData[1].ToString();
            _password = password;
            _port = int.Parse(loginData[3].ToString());
            _proxyType = int.Parse(loginData[4].ToString());
            _proxyHost = loginData[5].ToString();
            _proxyPort = int.Parse(loginData[6].ToString());
            _proxyUserName = loginData[7].ToString();
            _proxyPassword = loginData[8];
        }

        /// <summary>
        /// Signs in with the stored token; faults with CloudUnauthorizedAccessException when none
        /// is stored.
        /// </summary>
        private Task LoginSilent()
        {
            MelveRix refreshToken = _authHandler.SecureRefreshToken;
            if (refreshToken == null)
                return Task.Factory.FaultedTask(new CloudUnauthorizedAccessException());
            return Task.Factory.StartNewTCS(tcs =>
            {
                MelveRix[] loginData = refreshToken.SplitToTokens(MelveRix.ToMelveRix("|"));
                SetFields(loginData, loginData[2].ToBase64());
                FTPAPI.Login(this).CompleteWithTCS(tcs);
            });
        }

        /// <summary>
        /// A request for the path (below the login folder) carrying the account's credentials;
        /// signs in from the stored token first when no site is known yet.
        /// </summary>
        internal Task<FtpWebRequest> CreateRequest(string path, string method)
        {
            return Task<FtpWebRequest>.Factory.StartNewTCS(tcs =>
            {
                if (_ftpSite == null)
                    LoginSilent().ContinueWithTCS(tcs, () => tcs.TrySetResult(FTPAPI.CreateRequest(this, path, method)));
                else
                    tcs.TrySetResult(FTPAPI.CreateRequest(this, path, method));
            });
        }

        /// <summary>
        /// The site's host name, whether the site was given as a host or as an ftp:// address.
        /// </summary>
        internal string Host
        {
            get
            {
                Uri uri;
                if (_ftpSite.Contains("://") && Uri.TryCreate(_ftpSite, UriKind.Absolute, out uri))
                    return uri.Host;
                return _ftpSite.TrimEnd('/');
            }
        }

        public Task Logout()
        {
            _ftpSite = null;
            _username = string.Empty;
            _password = null;
            _port = defaultPort;
            _authHandler.SecureRefreshToken = null;
            return Task.Factory.CompletedTask();
        }

        public CloudCapability GetCapability()
        {
            return CloudCapability.EntryName | CloudCapability.FileDownload;
        }

        public KnownFolderKey SupportedFolders { get { return KnownFolderKey.Root; } }

        public bool IsEmptyTrashSupport { get { return false; } }
        public Task EmptyTrash()
        {
            throw new NotSupportedException();
        }

        public bool SupportGetTrashedItems { get { return false; } }
        public Task<ICloudEntry[]> GetTrashedItems(CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// userId is user@site:port, e.g. "bob@srv:21".
        /// </summary>
        public Task<CloudAccountInfo> GetAccountInfo()
        {
            return Task<CloudAccountInfo>.Factory.StartNewTCS(tcs =>
            {
                Action complete = () => tcs.TrySetResult(new CloudAccountInfo
                {
                    userName = _username,
                    email = string.Empty,
                    countryId = string.Empty,
                    groupName = string.Empty,
                    userId = _username + "@" + _ftpSite + ":" + _port,
                    accountType = string.Empty,
                });
                if (_ftpSite == null)
                    LoginSilent().ContinueWithTCS(tcs, complete);
                else
                    complete();
            });
        }

        public Task<ICloudFolder> GetKnownFolder(KnownFolderKey key)
        {
            switch (key)
            {
                case KnownFolderKey.Root:
                    return Task<ICloudFolder>.Factory.CompletedTask(new FTPFolder(string.Empty, this));
                default:
                    throw new ArgumentOutOfRangeException(nameof(key), key, "Not supported KnownFolderKey");
            }
        }

        public ICloudFile GetFileById(string fileId, string filename = null)
        {
            return new FTPFile(fileId, this);
        }

        public ICloudFolder GetFolderById(string folderId, string foldername = null)
        {
            return new FTPFolder(folderId, this);
        }

        public Task<CloudQuota> GetQuota()
        {
            throw new NotSupportedException();
        }

        public Task<long> GetMaxUploadSize()
        {
            return Task<long>.Factory.CompletedTask(long.MaxValue);
        }

        public string GetDomain(ICloudEntry cloudEntry)
        {
            return string.IsNullOrEmpty(_ftpSite) ? string.Empty : Host;
        }
    }
}
