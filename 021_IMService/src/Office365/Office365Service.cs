/*
 * Connects an Office 365 account through the OAuth2 base class, then loads the user's groups as
 * message targets and sends messages to them. Token requests need a client secret, which
 * GetSecretData supplies: it reads the secret from the stored refresh token, or from
 * configuration, or fetches a fresh one from the server and RSA-decrypts it. Both token methods
 * then pack the new refresh token, the secret and its expiry into one "|"-joined value.
 * GetSecretData later splits that value apart, so this format must stay the same on both sides.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using IMService.TaskUtility;

namespace IMService.Office365
{
    class Office365Service : IMService.OAuth2.OAuth2Service, IIMService
    {
        /// <summary>
        /// Passed with SrcId to Office365API.GetServerInfo when a fresh client secret must be
        /// fetched.
        /// </summary>
        private const string DefaultSrc = "QuavoTor";
        private const string SrcId = "<SRC_ID>";
        /// <summary>
        /// Measured in DateTime ticks of 100 ns, so 86,400,000,000 ticks is 8,640 seconds, or 2.4
        /// hours; a secret expiring within that window is replaced.
        /// </summary>
        private const Int64 SecretKeyExpiredLeadTime = 86400000000;
        /// <summary>
        /// Expiry assumed for the configured secret when there is no stored refresh token to read
        /// an expiry from.
        /// </summary>
        private const string DefaultSecretExpireDate = @"2017-09-21T11:56:35.593948Z";
        
        public Office365Service(IAuthHandler handler, IMService.OAuth2.OAuth2Config oauth2Config)
            : base(handler, oauth2Config)
        {
        }

        /// <summary>
        /// Set by GetGroups to the part of the user principal name after "@".
        /// </summary>
        public string Domain { get; private set; }

        /// <summary>
        /// Stays null until Connect has finished GetGroups; FriendList returns it as is.
        /// </summary>
        private List<IFriend> _groupList;

        /// <summary>
        /// The returned task completes only after the silent login and then the group load have
        /// both finished; a failure in either one faults it.
        /// </summary>
        public Task Connect()
        {
            return Task.Factory.StartNewTCS<VoidTaskResult>(tcs =>
            {
                LoginSilent().ContinueWithTCS(tcs, () =>
                {
                    GetGroups().CompleteWithTCS(tcs);
                });
            });
        }

        /// <summary>
        /// Reads the client secret from the current RefreshToken, exchanges the authorization code
        /// for a token, and rewrites the token's refresh token into the packed three-part form.
        /// </summary>
        protected override Task<IMService.OAuth2.OAuth2Token> GetAuthenticateToken(string code, string callback)
        {
            return Task<IMService.OAuth2.OAuth2Token>.Factory.StartNewTCS(tcs =>
            {
                GetSecretData(RefreshToken).
                ContinueWithTCS<SecretData, IMService.OAuth2.OAuth2Token>(tcs, secretData =>
                {
                    IMService.OAuth2.OAuth2API.GetAuthenticateToken(_config.tokenURL, _config.clientId, secretData.secretKey, code, callback).
                    ContinueWithTCSTask<IMService.OAuth2.OAuth2Token, IMService.OAuth2.OAuth2Token>(tcs, task =>
                    {
                        switch (task.Status)
                        {
                            case TaskStatus.RanToCompletion:
                                IMService.OAuth2.OAuth2Token token = task.Result;
                                // Packing order is refresh token, secret key, expiry date;
                                // GetSecretData reads the parts back by these positions.
                                SecureStringOperations.MelveRix[] secTokens = new SecureStringOperations.MelveRix[3] { token.refreshToken, secretData.secretKey, SecureStringOperations.MelveRix.ToMelveRix(secretData.expiredDate) };
                                token.refreshToken = SecureStringOperations.MelveRix.MergeTokens(secTokens, SecureStringOperations.MelveRix.ToMelveRix("|"));
                                tcs.TrySetResult(token);
                                break;
                            case TaskStatus.Faulted:
                                AggregateException ex = task.Exception;
                                // A fault whose inner message starts with this code is raised as
                                // CloudOffice365AccountNoSupportLoginException; any other fault is
                                // passed on to the caller's task.
                                if (ex.InnerException.Message.ToString().StartsWith("AADSTS65001"))
                                {
                                    throw new CloudOffice365AccountNoSupportLoginException();
                                }
                                else
                                {
                                    tcs.TrySetException(ex.InnerException);
                                }
                                break;
                            case TaskStatus.Canceled:
                                tcs.TrySetCanceled();
                                break;
                            default:
                                break;
                        }
                    });
                });
            });
        }

        /// <summary>
        /// Splits the stored packed token to get the secret and the bare refresh token, refreshes,
        /// and packs the new refresh token with the secret and expiry that GetSecretData returned.
        /// </summary>
        protected override Task<IMService.OAuth2.OAuth2Token> RefreshAuthenticateToken(SecureStringOperations.MelveRix refreshToken)
        {
            return Task<IMService.OAuth2.OAuth2Token>.Factory.StartNewTCS(tcs =>
            {
                GetSecretData(refreshToken).
                ContinueWithTCS(tcs, secretData =>
                {
                    IMService.OAuth2.OAuth2API.RefreshAuthenticateToken(_config.tokenURL, _config.clientId, secretData.secretKey, secretData.refreshToken).
                    ContinueWithTCS(tcs, auth2Token =>
                    {
                        SecureStringOperations.MelveRix[] secTokens = new SecureStringOperations.MelveRix[3] { auth2Token.refreshToken, secretData.secretKey, SecureStringOperations.MelveRix.ToMelveRix(secretData.expiredDate) };
                        auth2Token.refreshToken = SecureStringOperations.MelveRix.MergeTokens(secTokens, SecureStringOperations.MelveRix.ToMelveRix("|"));
                        tcs.TrySetResult(auth2Token);
                    });
                });
            });
        }

        /// <summary>
        /// Gives the bare refresh token (null when none was stored), a usable client secret and
        /// that secret's expiry.
        /// </summary>
        private Task<SecretData> GetSecretData(SecureStringOperations.MelveRix refreshToken)
        {
            return Task<SecretData>.Factory.StartNewTCS(tcs =>
            {
                SecureStringOperations.MelveRix refreshTokenTemp = null;
                SecureStringOperations.MelveRix originalSecretKey = null;
                DateTime now = DateTime.Now;
                string expiredDate = DefaultSecretExpireDate;
                // With no stored token, the configured secret is used only while the default
                // expiry is more than the lead time away; otherwise the check below fetches a new
                // one.
                if (refreshToken == null || refreshToken.IsEmpty)
                {
                    if (Convert.ToDateTime(expiredDate).Ticks - now.Ticks > SecretKeyExpiredLeadTime)
                    {
                        originalSecretKey = _config.secret;
                    }
                }
                if (refreshToken != null && !refreshToken.IsEmpty)
                {
                    SecureStringOperations.MelveRix[] tokens = refreshToken.SplitToTokens(SecureStringOperations.MelveRix.ToMelveRix("|"));
                    // Anything other than exactly three parts is not a packed token from this
                    // class and is rejected with UnauthorizedAccessException.
                    if (tokens.Length != 3)
                    {
                        throw new UnauthorizedAccessException();
                    }
                    refreshTokenTemp = tokens[0];
                    originalSecretKey = tokens[1];
                    expiredDate = tokens[2].ToString();
                }
                // Also true when the expiry has already passed, since the difference is then
                // negative.
                if (Convert.ToDateTime(expiredDate).Ticks - now.Ticks <= SecretKeyExpiredLeadTime)
                {
                    Office365API.GetServerInfo(DefaultSrc, SrcId, true, null, null).
                    ContinueWithTCS(tcs, serverInfo =>
                    {
                        // Decrypts the server's Base64 secret with the embedded private key using
                        // PKCS#1 v1.5 padding, since fOAEP is false, and clears both byte buffers
                        // once they have been read.
                        RSACryptoServiceProvider rsa = RSAEncryption.CreateRSA(PrivateSecureKey);
                        byte[] privateKeyData = serverInfo.office365Secret.FromBase64ByteArray();
                        byte[] originalKeyData = rsa.Decrypt(privateKeyData, false);
                        Array.Clear(privateKeyData, 0, privateKeyData.Length);
                        SecureStringOperations.MelveRix decryptedSecretKey = SecureStringOperations.MelveRix.UTF8ByteArrayToMelveRix(originalKeyData);
                        Array.Clear(originalKeyData, 0, originalKeyData.Length);
                        // The new secret takes the expiry date from the server, so the next packed
                        // token carries that date.
                        tcs.TrySetResult(new SecretData { refreshToken = refreshTokenTemp, secretKey = decryptedSecretKey, expiredDate = serverInfo.office365SecretExpireDate });
                    });
                }
                else
                {
                    tcs.TrySetResult(new SecretData { refreshToken = refreshTokenTemp, secretKey = originalSecretKey, expiredDate = expiredDate });
                }
            });
        }

        public Task DisConnect()
        {
            return Task.Factory.CompletedTask();
        }

        public List<IFriend> FriendList
        {
            get { return _groupList; }
        }

        /// <summary>
        /// Fixed length limit that callers can check message text against.
        /// </summary>
        public int GetMaximumMessageLength()
        {
            return 140;
        }

        /// <summary>
        /// Joins the three parts with " | "; a null part becomes empty text in the joined string.
        /// </summary>
        public string MakeMessageText(string message, string filename, string uri)
        {
            return message + " | " + filename + " | " + uri;
        }

        public Task SendMessage(IFriend friend, string message)
        {
            return Office365API.SendMessage(this, friend.Id, message);
        }

        public Task<AccountInfo> GetAccountInfo()
        {
            return Task<AccountInfo>.Factory.StartNewTCS(tcs =>
            {
                Office365API.GetUser(this).
                ContinueWithTCS(tcs, userInfo =>
                {
                    // A missing mail address becomes an empty string, so email is never null.
                    tcs.SetResult(new AccountInfo { userName = userInfo.displayName, email = userInfo.mail ?? string.Empty, id = userInfo.id });
                });
            });
        }

        private Task GetGroups()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                Office365API.GetUser(this).
                ContinueWithTCS(tcs, userInfo =>
                {
                    string upn = userInfo.userPrincipalName;
                    // If the name has no "@", IndexOf returns -1 and the whole name becomes the
                    // domain.
                    this.Domain = upn.Substring(upn.IndexOf("@") + 1);
                    Office365API.GetGroups(this).
                    ContinueWithTCS(tcs, groups =>
                    {
                        // The list is replaced, not appended to, on each call, and groups with an
                        // empty id are skipped because SendMessage addresses them by id.
                        _groupList = new List<IFriend>();
                        foreach (OfficeGroup group in groups)
                        {
                            if (!string.IsNullOrEmpty(group.id))
                            {
                                _groupList.Add(new Office365Group(group.id, group.displayName));
                            }
                        }
                        tcs.TrySetResult();
                    });
                });
            });
        }

        private static char[] PRIVATE_KEY_ARR = "<PRIVATE_KEY_PLACEHOLDER>".ToCharArray();
        /// <summary>
        /// Private key text, held in the secure string type, that GetSecretData uses to decrypt
        /// secrets fetched from the server.
        /// </summary>
        private static SecureStringOperations.MelveRix PrivateSecureKey = SecureStringOperations.MelveRix.CharArrayToMelveRix(PRIVATE_KEY_ARR);
    }
}
