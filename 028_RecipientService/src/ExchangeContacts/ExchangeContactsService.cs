/*
 * Implements the recipient service on top of Exchange: it logs in, keeps one connected
 * ExchangeService in _service, and converts all reachable contacts into recipient entries.
 * Credentials persist through the auth handler as one MelveRix token of username, password and
 * server URI joined by "|". The dialog login path writes that token; Login, LoginSilent and
 * GetAccountInfo read it back through DeserializeToken. Login and the dialog path prove a
 * connection by fetching all contacts before storing the service. GetRecipientList connects
 * silently from the stored token when no service is held yet.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RecipientService.ExchangeContacts
{
    using MelveRix = SecureStringOperations.MelveRix;

    public class ExchangeContactsService : IRecipientService, IRecipientServiceHintLogin
    {
        readonly IAuthHandler _authHandler;

        /// <summary>
        /// Null until a login succeeds, and reset by Login and Logout; GetRecipientList treats null
        /// as the signal to reconnect.
        /// </summary>
        private Microsoft.Exchange.WebServices.Data.ExchangeService _service;

        public ExchangeContactsService(IAuthHandler authHandler)
        {
            _authHandler = authHandler;
        }

        public Task Login()
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                var showAuthAction = SynchronizationContextDispatcher.CreateAction<TaskCompletionSource<VoidTaskResult>>(ShowAuth);
                var refreshToken = _authHandler.SecureRefreshToken;

                // Clearing this first means a failed attempt leaves no older connection in use.
                _service = null;
                if (refreshToken != null)
                {
                    CreateUserData(refreshToken).ContinueWithTCS(tcs, (userData) =>
                    {
                        ExchangeContactsAPI.ConnectToService(userData).ContinueWithTCS(tcs, (service) =>
                        {
                            // Fetching all contacts is the real credential check; only on success
                            // are the service and profile stored.
                            ExchangeContactsAPI.GetAllContacts(service).ContinueWithTCSTask(tcs, (contactTask) =>
                            {
                                switch (contactTask.Status)
                                {
                                    case TaskStatus.RanToCompletion:
                                        _service = service;
                                        _authHandler.Profile = userData.EmailAddress;
                                        tcs.TrySetResult();
                                        break;
                                    // Any failure with the stored token falls back to the
                                    // interactive dialog instead of faulting the login task.
                                    case TaskStatus.Faulted:
                                        var exception = contactTask.Exception;
                                        showAuthAction(tcs);
                                        break;
                                    case TaskStatus.Canceled:
                                        tcs.TrySetCanceled();
                                        break;
                                }
                            });
                        });
                    });
                }
                else
                {
                    showAuthAction(tcs);
                }
            });
        }

        public Task LoginHint(string email)
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                _authHandler.DialogAuthenticateHintSecure(LoginWithUsernameAndPassword).ContinueWithTCS(tcs,
                    (authData) =>
                    {
                        CompleteLogin(tcs, authData);
                    });
            });
        }

        /// <summary>
        /// Hands LoginWithUsernameAndPassword to the dialog and saves the resulting token through
        /// CompleteLogin, which also completes the caller's task.
        /// </summary>
        void ShowAuth(TaskCompletionSource<VoidTaskResult> tcs)
        {
            _authHandler.DialogAuthenticateSecure(LoginWithUsernameAndPassword).ContinueWithTCS(tcs,
                (authData) =>
                {
                    CompleteLogin(tcs, authData);
                });
        }

        private void CompleteLogin(TaskCompletionSource<VoidTaskResult> tcs, MelveRix refreshToken)
        {
            _authHandler.SecureRefreshToken = refreshToken;
            tcs.TrySetResult();
        }

        /// <summary>
        /// Expects exactly [username, password, server URI]; any other shape throws before a task
        /// is created. An empty server URI leaves the URL null, so ConnectToService falls back to
        /// autodiscover.
        /// </summary>
        private Task<MelveRix> LoginWithUsernameAndPassword(MelveRix[] loginData, System.Threading.CancellationToken cancellationToken)
        {
            if (loginData == null || loginData.Length != 3)
            {
                throw new ArgumentException();
            }

            string username = loginData[0].ToString();
            MelveRix password = loginData[1];
            string serverUri = loginData[2].ToString();

            return Task<MelveRix>.Factory.StartNewTCS<MelveRix>((tcs) =>
            {
                Uri exchangeURI = null;
                if (serverUri != null && serverUri.Length != 0)
                {
                    exchangeURI = new Uri(serverUri);
                }
                var userData = new UserData(username, password, exchangeURI);

                MelveRix[] _tokens = { MelveRix.ToMelveRix(username), password, MelveRix.ToMelveRix(serverUri) };
                // The token is built before connecting but returned only after the contact fetch
                // succeeds. For example, username u, password p and an empty URI become the pieces
                // u, p and empty, joined by "|".
                MelveRix accessToken = MelveRix.MergeTokens(_tokens, MelveRix.ToMelveRix("|"));

                ExchangeContactsAPI.ConnectToService(userData).ContinueWithTCS(tcs, (service) =>
                {
                    ExchangeContactsAPI.GetAllContacts(service).ContinueWithTCS(tcs, (contactList) =>
                    {
                        _service = service;
                        _authHandler.Profile = username;
                        tcs.TrySetResult(accessToken);
                    });
                });
            });
        }

        // return [username, password, serverUri]
        static MelveRix[] DeserializeToken(MelveRix accessToken)
        {
            // A missing token is reported as an authorization failure, the same type LoginSilent
            // and GetAccountInfo use for a logged-out state.
            if (accessToken == null)
            {
                throw new UnauthorizedAccessException();
            }

            var tokens = accessToken.SplitToTokens(MelveRix.ToMelveRix("|"));
            // Example: username a|b, password p and URI s split into four pieces. The first two
            // are merged back into a|b, leaving three tokens.
            if (tokens.Length > 3)
            {
                // The username may itself contain "|"; the password comes in Base64, which has none.
                var user = new MelveRix[tokens.Length - 2];
                Array.Copy(tokens, 0, user, 0, user.Length);
                tokens = new MelveRix[] { MelveRix.MergeTokens(user, MelveRix.ToMelveRix("|")), tokens[tokens.Length - 2], tokens[tokens.Length - 1] };
            }
            // Fewer than three pieces means the token does not have the expected shape.
            if (tokens.Length != 3)
            {
                throw new ArgumentException("Invalid access token", nameof(accessToken));
            }

            return tokens;
        }

        public Task Logout()
        {
            _service = null;
            // Clears the stored token the login paths read and write.
            _authHandler.SecureRefreshToken = null;
            _authHandler.Profile = null;
            return Task.Factory.CompletedTask();
        }

        /// <summary>
        /// Parses the stored token into UserData; any parsing error is raised inside the task
        /// rather than thrown to the caller.
        /// </summary>
        private Task<UserData> CreateUserData(MelveRix accessToken)
        {
            return Task<UserData>.Factory.StartNewTCS((tcs) =>
            {
                var tokens = DeserializeToken(accessToken);
                string username = tokens[0].ToString();
                MelveRix password = tokens[1];
                string serverUri = tokens[2].ToString();

                Uri exchangeURI = null;
                if (serverUri != null && serverUri.Length != 0)
                {
                    exchangeURI = new Uri(serverUri);
                }
                var userData = new UserData(username, password, exchangeURI);
                tcs.TrySetResult(userData);
            });
        }

        /// <summary>
        /// Reads account info from the stored token alone, without contacting the server. The
        /// username fills both email and userName.
        /// </summary>
        public Task<AccountInfo> GetAccountInfo()
        {
            return Task<AccountInfo>.Factory.StartNewTCS((tcs) =>
            {
                var refreshToken = _authHandler.SecureRefreshToken;
                if (refreshToken == null)
                {
                    throw new UnauthorizedAccessException();
                }
                var tokens = DeserializeToken(refreshToken);
                string username = tokens[0].ToString();
                AccountInfo info = new AccountInfo
                {
                    email = username,
                    userName = username,
                };
                tcs.TrySetResult(info);
            });
        }

        public Task<List<IRecipientEntry>> GetRecipientList(System.Threading.CancellationToken cancellationToken = default)
        {
            return Task<List<IRecipientEntry>>.Factory.StartNewTCS<List<IRecipientEntry>>((tcs) =>
            {
                // Starts as an already completed task, so the same continuation runs whether or
                // not a silent login is needed.
                var loginTask = Task.Factory.CompletedTask();
                if (_service == null)
                {
                    loginTask = LoginSilent();
                }
                loginTask.ContinueWithTCS(tcs, () =>
                {
                    ExchangeContactsAPI.GetAllContacts(_service).ContinueWithTCS(tcs, (contacts) =>
                    {
                        var recipients = new List<IRecipientEntry>(contacts.Count);
                        for (int i = 0; i < contacts.Count; ++i)
                        {
                            // Contacts without an email collection give null and are skipped; the
                            // others contribute one entry per distinct address.
                            var entries = ExchangeContactsGenerator.GenerateContactEntries(contacts[i]);
                            if (entries != null)
                                recipients.AddRange(entries.ToArray());
                        }
                        tcs.TrySetResult(recipients);
                    });
                });
            });
        }

        /// <summary>
        /// Unlike Login, this connects without fetching contacts and never opens a dialog. Without
        /// a stored token it returns a faulted task with UnauthorizedAccessException.
        /// </summary>
        private Task LoginSilent()
        {
            var refreshToken = _authHandler.SecureRefreshToken;
            if (refreshToken == null)
            {
                return Task.Factory.FaultedTask(new UnauthorizedAccessException());
            }
            return Task.Factory.StartNewTCS((tcs) =>
            {
                CreateUserData(refreshToken).ContinueWithTCS(tcs, (userData) =>
                {
                    ExchangeContactsAPI.ConnectToService(userData).ContinueWithTCS(tcs, (service) =>
                    {
                        _service = service;
                        tcs.TrySetResult();
                    });
                });
            });
        }
    }
}
