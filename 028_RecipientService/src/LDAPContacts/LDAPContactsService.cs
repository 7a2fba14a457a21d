/*
 * Implements recipient lookup against an LDAP directory, keeping one open connection and the base
 * distinguished name in instance fields. Login state lives in the auth handler as a refresh token
 * of the form "server:domain:user:password". Interactive logins build that string in
 * LoginWithUserInfo and store it through CompleteLogin, and later logins parse it with SplitToken.
 * Any operation routed through AccessTokenTask first reconnects silently from the stored token
 * when no connection or base name is held, and fails with UnauthorizedAccessException if no token
 * is stored. Recipient listing searches the directory and turns each result into entries through
 * LDAPContactsGenerator.
 */
using System.Threading;
using System.Collections.Generic;
using System;
using System.DirectoryServices.Protocols;
using System.Threading.Tasks;
using static RecipientService.LDAPContacts.LDAPContactsAPI;
using System.Security;

namespace RecipientService.LDAPContacts
{
    class LDAPContactsService : IRecipientService, IRecipientServiceHintLogin
    {
        protected readonly IAuthHandler _authHandler;

        /// <summary>
        /// Set by each successful connect and disposed by Logout; together with _distinguishedName
        /// it decides whether AccessTokenTask must log in first.
        /// </summary>
        LdapConnection _connection;

        /// <summary>
        /// Search base built from the domain part of the login data, such as "dc=corp,dc=local".
        /// </summary>
        string _distinguishedName;

        public LDAPContactsService(IAuthHandler authHandler)
        {
            _authHandler = authHandler;
        }

        /// <summary>
        /// With a stored token, reconnects and checks the account, keeping the stored token
        /// unchanged. If the connection faults, it falls back to the login dialog; cancellation
        /// cancels the task. Without a stored token, it goes straight to the dialog.
        /// </summary>
        public Task Login()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                // The dialog must be shown on the captured synchronization context because the
                // fault path runs inside a task continuation.
                Action<TaskCompletionSource<VoidTaskResult>> showAuthAction = SynchronizationContextDispatcher.CreateAction<TaskCompletionSource<VoidTaskResult>>(ShowAuth);

                string refreshToken = _authHandler.RefreshToken;
                if (refreshToken != null)
                {
                    string[] loginData = SplitToken(refreshToken);
                    ConnectLDAP(loginData).ContinueWithTCSTask(tcs, connectTask =>
                    {
                        switch (connectTask.Status)
                        {
                            case TaskStatus.RanToCompletion:
                                _connection = connectTask.Result;
                                // The login parts are server, domain, user and password, so index
                                // 1 gives the search base and index 2 gives the user whose email
                                // becomes the profile.
                                _distinguishedName = GetTargetDistinguishedName(loginData[1]);
                                GetAccountInfoInternal(loginData[2]).ContinueWithTCS(tcs, accountInfo =>
                                {
                                    _authHandler.Profile = accountInfo.email;
                                    tcs.TrySetResult();
                                });
                                break;
                            case TaskStatus.Faulted:
                                var exception = connectTask.Exception;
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
                    ShowAuth(tcs);
                }
            });
        }

        public Task LoginHint(string email)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                _authHandler.DialogAuthenticateHint((loginData, cancellationToken) => LoginWithUserInfo(loginData, cancellationToken)).ContinueWithTCS(tcs, target => CompleteLogin(tcs, target));
            });
        }

        /// <summary>
        /// Requires exactly four parts (server, domain, user, password) and throws
        /// ArgumentException directly, before any task is created, otherwise. The task's result is
        /// the four parts joined with colons, which the dialog continuation stores as the refresh
        /// token through CompleteLogin.
        /// </summary>
        Task<string> LoginWithUserInfo(string[] loginData, CancellationToken cancellationToken)
        {
            if (loginData == null || loginData.Length != 4)
            {
                throw new ArgumentException();
            }
            return Task<string>.Factory.StartNewTCS(tcs =>
            {
                string accessToken = loginData[0] + ":" + loginData[1] + ":" + loginData[2] + ":" + loginData[3];
                ConnectLDAP(loginData).ContinueWithTCS(tcs, connection =>
                {
                    _connection = connection;
                    _distinguishedName = GetTargetDistinguishedName(loginData[1]);

                    // The account lookup doubles as a credential check: GetAccountInfoInternal
                    // faults when the user has no entry, email or display name, so the joined
                    // token is never returned for such a user.
                    GetAccountInfoInternal(loginData[2]).ContinueWithTCS(tcs, accountInfo =>
                    {
                        _authHandler.Profile = accountInfo.email;
                        tcs.TrySetResult(accessToken);
                    });
                });
            });
        }

        void ShowAuth(TaskCompletionSource<VoidTaskResult> tcs)
        {
            _authHandler.DialogAuthenticate((loginData, cancellationToken) => LoginWithUserInfo(loginData, cancellationToken)).ContinueWithTCS(tcs, target => CompleteLogin(tcs, target));
        }

        void CompleteLogin(TaskCompletionSource<VoidTaskResult> tcs, string refreshToken)
        {
            _authHandler.RefreshToken = refreshToken;
            tcs.TrySetResult();
        }

        /// <summary>
        /// Clears the stored token and profile, so the next AccessTokenTask call fails with
        /// UnauthorizedAccessException until Login runs again.
        /// </summary>
        public Task Logout()
        {
            if (_connection != null)
            {
                _connection.Dispose();
            }
            _distinguishedName = string.Empty;
            _authHandler.RefreshToken = null;
            _authHandler.Profile = null;
            return Task.Factory.CompletedTask();
        }

        /// <summary>
        /// Unlike GetAccountInfoInternal, a missing entry or attribute here gives empty strings
        /// rather than an error.
        /// </summary>
        public Task<AccountInfo> GetAccountInfo()
        {
            return Task<AccountInfo>.Factory.StartNewTCS(tcs =>
            {
                GetLDAPAccountInfo(this).ContinueWithTCS(tcs, result =>
                {
                    string email = string.Empty;
                    string name = string.Empty;
                    if (result.Entries.Count > 0)
                    {
                        email = result.Entries[0].Attributes["mail"] == null ? string.Empty : result.Entries[0].Attributes["mail"][0].ToString();
                        name = result.Entries[0].Attributes["displayName"] == null ? string.Empty : result.Entries[0].Attributes["displayName"][0].ToString();
                    }
                    tcs.TrySetResult(new AccountInfo { email = email, userName = name });
                });
            });
        }
        Task<AccountInfo> GetAccountInfoInternal(string userName)
        {
            return Task<AccountInfo>.Factory.StartNewTCS(tcs =>
            {
                GetLDAPAccountInfo(_connection, _distinguishedName, userName).ContinueWithTCS(tcs, result =>
                {
                    string email = string.Empty;
                    string name = string.Empty;
                    if (result.Entries.Count > 0)
                    {
                        email = result.Entries[0].Attributes["mail"] == null ? string.Empty : result.Entries[0].Attributes["mail"][0].ToString();
                        name = result.Entries[0].Attributes["displayName"] == null ? string.Empty : result.Entries[0].Attributes["displayName"][0].ToString();
                    }
                    if (result.Entries.Count == 0 || string.IsNullOrEmpty(email) || string.IsNullOrEmpty(name))
                    {
                        tcs.TrySetException(new UnauthorizedAccessException());
                    }
                    else
                    {
                        tcs.TrySetResult(new AccountInfo { email = email, userName = name });
                    }
                });
            });
        }

		/// <summary>
		/// Search results with no generated entries, where the generator returns null, are skipped;
		/// the list's initial capacity is the result count, although one result may add several
		/// entries.
		/// </summary>
		public Task<List<IRecipientEntry>> GetRecipientList(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task<List<IRecipientEntry>>.Factory.StartNewTCS(tsc =>
            {
                GetAllContacts(this).ContinueWithTCS(tsc, contacts =>
                {
                    List<IRecipientEntry> entries = new List<IRecipientEntry>(contacts.Entries.Count);

                    for (int i = 0; i < contacts.Entries.Count; ++i)
                    {
                        List<LDAPContactsEntry> contactEntries = LDAPContactsGenerator.GenerateContactEntries(contacts.Entries[i]);
                        if (contactEntries != null)
                        {
                            entries.AddRange(contactEntries.ToArray());
                        }
                    }
                    tsc.TrySetResult(entries);
                });
            });
        }

        internal Task<ConnectInfo> ConnectServer(string ldapSearchFilter)
        {
            return AccessTokenTask((connection, distinguishedName) =>
            {
                return CreateSearchRequest(ldapSearchFilter, connection, distinguishedName);
            });
        }

        /// <summary>
        /// Runs the action with the current connection and search base; if either is missing it
        /// first calls LoginSilent and runs the action after that continuation.
        /// </summary>
        public Task<T> AccessTokenTask<T>(Func<LdapConnection, string, T> action)
        {
            return Task<T>.Factory.StartNewTCS(tcs =>
            {
                if (_connection == null || string.IsNullOrEmpty(_distinguishedName))
                {
                    LoginSilent().ContinueWithTCS(tcs, () =>
                    {
                        tcs.TrySetResult(action(_connection, _distinguishedName));
                    });
                }
                else
                {
                    tcs.TrySetResult(action(_connection, _distinguishedName));
                }
            });
        }

        /// <summary>
        /// Fails at once with UnauthorizedAccessException when no token is stored. Unlike Login, it
        /// does not check account info; it only reconnects and stores the same token again.
        /// </summary>
        Task LoginSilent()
        {
            string refreshToken = _authHandler.RefreshToken;
            if (refreshToken == null)
            {
                return Task.Factory.FaultedTask(new UnauthorizedAccessException());
            }

            return Task.Factory.StartNewTCS(tcs =>
            {
                string[] loginData = SplitToken(refreshToken);
                ConnectLDAP(loginData).ContinueWithTCS(tcs, connection =>
                {
                    _connection = connection;
                    _distinguishedName = GetTargetDistinguishedName(loginData[1]);
                    CompleteLogin(tcs, refreshToken);
                });
            });
        }

        /// <summary>
        /// Splits the stored "server:domain:user:password"; a server given with its port
        /// ("host:389") keeps its colon.
        /// </summary>
        static string[] SplitToken(string token)
        {
            // With five or more parts, everything before the last three parts is rejoined as the
            // server. For example, "host:389:corp.local:user:pw" gives "host:389", "corp.local",
            // "user", "pw".
            string[] parts = token.Split(':');
            return parts.Length <= 4 ? parts : new[] { string.Join(":", parts, 0, parts.Length - 3), parts[parts.Length - 3], parts[parts.Length - 2], parts[parts.Length - 1] };
        }

        /// <summary>
        /// Each dot-separated label becomes a "dc=" component: "corp.local" gives
        /// "dc=corp,dc=local" after the trailing comma is trimmed.
        /// </summary>
        string GetTargetDistinguishedName(string domain)
		{
            var domains = domain.Split(new[] { '.' });
            string distinguishedName = string.Empty;
            if (domains.Length == 0) throw new UnauthorizedAccessException();
            for (int i = 0; i < domains.Length; ++i)
                distinguishedName += "dc=" + domains[i] + ",";
            return distinguishedName.TrimEnd(new[] { ',' });
        }
    }
}
