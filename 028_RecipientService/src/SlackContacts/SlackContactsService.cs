/*
 * Exposes Slack as an IRecipientService on top of the shared OAuth2Service flow. Recipients come
 * from SlackContactsAPI.GetContactsList: deleted members are dropped, and every other member is
 * expanded by SlackContactsGenerator into one or more entries. Login exchanges the authorization
 * code through OAuth2API and then passes the obtained token through RefreshAuthenticateToken,
 * which only wraps it locally. Account details come from SlackContactsAPI.GetAccountInfo and are
 * reduced to an email and user name. Every public method returns a Task backed by a
 * TaskCompletionSource that the continuations complete.
 */
using RecipientService.OAuth2;
using SecureStringOperations;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Threading;
using WebEssential;

namespace RecipientService.SlackContacts
{
    public class SlackContactsService : OAuth2Service, IRecipientService
    {
        public SlackContactsService(IAuthHandler authHandler, OAuth2Config config) : base(authHandler, config)
        {}

        #region Contacts
        public Task<List<IRecipientEntry>> GetRecipientList(CancellationToken cancellationToken = default(CancellationToken))
        {
            return TaskFactoryExtension.StartNewTCS<List<IRecipientEntry>>(Task<List<IRecipientEntry>>.Factory, tcs =>
            {
                SlackContactsAPI.GetContactsList(this).ContinueWithTCS(tcs, contacts =>
                {
                    // The capacity is the member count, but the final count can differ: deleted
                    // members add nothing and one member can add several entries.
                    var allEntryList = new List<IRecipientEntry>(contacts.members.Length);
                    for (var i = 0; i < contacts.members.Length; i++)
                    {
                        if (contacts.members[i].deleted == true)
                        {
                            continue;
                        }
                        var entryList = SlackContactsGenerator.GenerateContactEntries(contacts.members[i]);
                        allEntryList.AddRange(entryList.ToArray());
                    }

                    // The result is set only after every member has been visited, so callers never
                    // see a partial list.
                    tcs.TrySetResult(allEntryList);
                });
            });
        }
        #endregion

        protected override Task<OAuth2Token> GetAuthenticateToken(string code, string callback)
        {
            return TaskFactoryExtension.StartNewTCS<OAuth2Token>(Task<OAuth2Token>.Factory, tcs =>
            {
                OAuth2API.GetAuthenticateToken(_config.tokenURL, _config.clientId,
                        _config.secret, code, callback).ContinueWithTCSTask(tcs, task =>
                {
                    switch (task.Status)
                    {
                        case TaskStatus.RanToCompletion:
                            var token = task.Result;
							// A user-level token is preferred when the response carries a
							// non-empty one. It is converted to MelveRix so both branches hand the
							// same type to RefreshAuthenticateToken.
							if( token.authedUser != null && !string.IsNullOrEmpty(token.authedUser.accessToken)){
								RefreshAuthenticateToken(MelveRix.ToMelveRix(token.authedUser.accessToken)).CompleteWithTCS(tcs);
							} else {
								RefreshAuthenticateToken(token.accessToken).CompleteWithTCS(tcs);
							}
                            break;
                        case TaskStatus.Faulted:
                            var e = task.Exception;
                            // Unwraps the AggregateException so the caller's task faults with the
                            // original error.
                            tcs.TrySetException(e.InnerException);
                            break;
                        case TaskStatus.Canceled:
                            // Cancellation of the exchange cancels the returned task rather than
                            // faulting it.
                            tcs.TrySetCanceled();
                            break;
                    }
                });
            });
        }

        protected override Task<OAuth2Token> RefreshAuthenticateToken(MelveRix refreshToken)
        {
            return TaskFactoryExtension.StartNewTCS<OAuth2Token>(Task<OAuth2Token>.Factory, tcs =>
            {
                // WORKAROUND Slack doesn't support token reload
				// we just use given token as accessToken
                var token = new OAuth2Token()
                {
                    accessToken = refreshToken,
                    refreshToken = refreshToken,
                    expiresIn = int.MaxValue,
                    tokenType = "Bear",
                };
                // Completes with no network call, so it cannot fail. int.MaxValue keeps the token
                // from ever being treated as expired.
                tcs.TrySetResult(token);
            });
        }

        protected override Task<AccountInfo> GetAccountInfoInternal(MelveRix accessToken)
        {
            // The passed token is not used; GetAccountInfo issues the request through this service
            // instance.
            return GetAccountInfo();
        }

        #region Account Info

        protected override Uri GetAuthenticateRequestURL(string authURL, string clientId, string scope, string callbackURL)
        {
            // Requests response type "code" and appends whatever GetExtraAuthParam returns to the
            // authorization URL.
            return OAuth2API.GetAuthenticateRequestURL_2(authURL, clientId, scope, "code", callbackURL, GetExtraAuthParam());
        }

        public Task<AccountInfo> GetAccountInfo()
        {
            return TaskFactoryExtension.StartNewTCS<AccountInfo>(Task<AccountInfo>.Factory, tcs =>
            {
                SlackContactsAPI.GetAccountInfo(this).ContinueWithTCS(tcs, info =>
                {
					AccountInfo emailInfo;
                    SetAccountInfo(out emailInfo, info );
                    tcs.TrySetResult(emailInfo);
                });
            });
        }

        /// <summary>
        /// Never throws. With no user or profile in the response both values stay empty. Otherwise
        /// the email falls back to the real name, e.g. email null and real_name "Ann" gives email
        /// "Ann", userName "Ann".
        /// </summary>
        private static void SetAccountInfo(out AccountInfo emailInfo, SlackAccountInfo info )
        {
			string email = string.Empty;
			string userName = string.Empty;
			
			// sometimes locales can not have these props ( user.email / user.real_name).
			// so we take whatever we can...

			// fetching email and name ...
			try {
				email = info.user.profile.email;
				userName = info.user.profile.real_name;
			} catch (System.Exception) {}
			if( userName == null) { userName = string.Empty; }
			// Runs after the null check so that email is never null, at worst empty.
			if ( string.IsNullOrEmpty( email ) ) { email = userName; }

            emailInfo = new AccountInfo
            {
                email = email ,
                userName = userName
            };
        }
        #endregion
    }
}
