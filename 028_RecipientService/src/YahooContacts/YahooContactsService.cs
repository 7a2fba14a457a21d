/*
 * Wires Yahoo into the recipient framework. ServiceFactory builds an OAuth2Config through
 * YahooContactsOAuth2 and returns a YahooContactsService. The service lists recipients by running
 * the CardDAV chain in YahooContactsAPI: it discovers the address-book home set when it has none
 * stored, then enumerates the books. Each book is fetched concurrently, and all cards are merged
 * into entries. Its three account-info methods differ only in which token queries the userinfo
 * profile: the service's own, the extra-login token, or the one passed in. Each builds the name by
 * joining family and given name.
 */
using RecipientService.OAuth2;
using SecureStringOperations;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace RecipientService.YahooContacts
{
    public static class ServiceFactory
    {
        public static IRecipientService Create(IAuthHandler handler, bool useBrowser = false)
        {
            // useBrowser selects the overload that also carries success and local redirect
            // addresses; otherwise the shorter overload is used.
            OAuth2Config config = CreateModifiableConfig(useBrowser);
            return new YahooContactsService(handler, config);
        }

        private static OAuth2Config CreateModifiableConfig(bool useBrowser)
        {
            // Passed as char[] so CreateConfig can convert it to MelveRix.
            char[] s = "<client-secret>".ToCharArray();

            if (useBrowser)
            {
                return YahooContactsOAuth2.CreateConfig("<client-id>", s, "https://www.quavotor.com/cloudloginredirect.htm", "https://www.quavotor.com/cloudservices.htm", "http://localhost:50002/", false);
            }

            return YahooContactsOAuth2.CreateConfig("<client-id>", s, "https://www.quavotor.com/cloudservices.htm", false);
        }
    }

    class YahooContactsOAuth2
    {
        private static readonly string AuthURL = ServiceEndpoints.Rebase("https://api.login.yahoo.com/oauth2/request_auth");
        private static readonly string TokenURL = ServiceEndpoints.Rebase("https://api.login.yahoo.com/oauth2/get_token");

        /// <summary>
        /// The char[] overloads only convert the secret to a MelveRix and delegate.
        /// </summary>
        public static OAuth2Config CreateConfig(string clientId, char[] secret, string callbackURL, string successURL, string localURL, bool oob)
        {
            MelveRix wzSecret = MelveRix.CharArrayToMelveRix(secret);
            return CreateConfig(clientId, wzSecret, callbackURL, successURL, localURL, oob);
        }

        public static OAuth2Config CreateConfig(string clientId, MelveRix secret, string callbackURL, string successURL, string localURL, bool oob)
        {
            // Callback given: the result is "&redirect_uri=" followed by the callback. Callback
            // null: the result is empty.
            string refreshURL = callbackURL == null ? string.Empty : "&redirect_uri=" + callbackURL;
            // Same scopes and 1100×700 size as the other overload. This one also passes AuthURL,
            // success and local URLs, and the final flags true,false where the other passes
            // false,true.
            return new OAuth2Config(AuthURL, TokenURL, AuthURL, callbackURL, successURL, localURL, clientId, secret, refreshURL, new[] { "sdct-r", "email", "profile", "mail-r" }, 1100, 700, true, false);
        }

        public static OAuth2Config CreateConfig(string clientId, char[] secret, string callbackURL, bool oob)
        {
            MelveRix wzSecret = MelveRix.CharArrayToMelveRix(secret);
            return CreateConfig(clientId, wzSecret, callbackURL, oob);
        }

        public static OAuth2Config CreateConfig(string clientId, MelveRix secret, string callbackURL, bool oob)
        {
            string refreshURL = callbackURL == null ? string.Empty : "&redirect_uri=" + callbackURL;
            return new OAuth2Config(AuthURL, TokenURL, null, callbackURL, string.Empty, string.Empty, clientId, secret, refreshURL, new[] { "sdct-r", "email", "profile", "mail-r" }, 1100, 700, false, true);
        }
    }

    class YahooContactsService : OAuth2Service, IRecipientService
    {
        /// <summary>
        /// Starts empty. While empty, GetRecipientList discovers the home set through the principal
        /// first; once set, those two requests are skipped.
        /// </summary>
        string addressBookHomeSet;

        public YahooContactsService(IAuthHandler authHandler, OAuth2Config config)
            : base(authHandler, config)
        {
            this.addressBookHomeSet = string.Empty;
        }

        public Task<AccountInfo> GetAccountInfo()
        {
            return Task<AccountInfo>.Factory.StartNewTCS(tcs =>
            {
                YahooContactsAPI.GetAccountInfo(this).ContinueWithTCS(tcs, profile =>
                {
                    string email = profile.email;
                    // The names are joined with no separator, e.g. family "Doe" and given "Jane"
                    // give "DoeJane". A missing part adds nothing.
                    string userName = profile.familyName + profile.givenName;
                    tcs.TrySetResult(new AccountInfo() { email = email, userName = userName });
                });
            });
        }

        public Task<List<IRecipientEntry>> GetRecipientList(CancellationToken cancellation = default(CancellationToken))
        {
            return Task<List<IRecipientEntry>>.Factory.StartNewTCS(tcs =>
            {
                if (string.IsNullOrEmpty(this.addressBookHomeSet))
                {
                    YahooContactsAPI.GetUserPrincipal(this, cancellation).ContinueWithTCS(tcs, principalUrl =>
                    {
                        YahooContactsAPI.GetAddressBookHomeSet(this, principalUrl, cancellation).ContinueWithTCS(tcs, homeSet =>
                        {
                            // The discovered home set is used directly for this call.
                            GetRecipientListTCS(tcs, homeSet, cancellation);
                        });
                    });
                }
                else
                {
                    GetRecipientListTCS(tcs, this.addressBookHomeSet, cancellation);
                }
            });
        }

        private void GetRecipientListTCS(TaskCompletionSource<List<IRecipientEntry>> tcs, string homeSetUrl, CancellationToken cancellation = default(CancellationToken))
        {
            YahooContactsAPI.GetAddressBookUrls(this, homeSetUrl, cancellation).ContinueWithTCS(tcs, bookUrls =>
            {
                List<Task<string[]>> vCardTasks = new List<Task<string[]>>();
                // One GetVCards task is started per book, so the books are fetched concurrently.
                foreach (var bookUrl in bookUrls)
                {
                    vCardTasks.Add(GetVCards(bookUrl, cancellation));
                }

                // Waits for every book before building the list, so the result is complete for all
                // books that succeeded.
                Task.Factory.ContinueWhenAllTCSTask(vCardTasks.ToArray(), tcs, tasks =>
                {
                    List<IRecipientEntry> contacts = new List<IRecipientEntry>();

                    foreach (var task in tasks)
                    {
                        // A faulted or cancelled book is skipped, so one failing book does not
                        // lose the contacts of the others.
                        if (task.Status == TaskStatus.RanToCompletion)
                        {
                            foreach (var vCard in task.Result)
                            {
                                var entries = YahooContactsGenerator.GenerateContactEntries(vCard);
                                contacts.AddRange(entries.ToArray());
                            }
                        }
                    }

                    tcs.TrySetResult(contacts);
                });
            });
        }

        private Task<string[]> GetVCards(string bookUrl, CancellationToken cancellation = default(CancellationToken))
        {
            return Task<string[]>.Factory.StartNewTCS(tcs =>
            {
                YahooContactsAPI.GetContactUrls(this, bookUrl, cancellation).ContinueWithTCS(tcs, contactUrls =>
                {
                    // Each book needs two requests in order: first the contact hrefs, then the
                    // multiget for those hrefs.
                    YahooContactsAPI.GetVCards(this, bookUrl, contactUrls, cancellation).CompleteWithTCS(tcs);
                });
            });
        }

        #region Extra Login (such as mail/calendar)
        public override Task<AccountInfo> ExtraGetAccountInfo()
        {
            return Task<AccountInfo>.Factory.StartNewTCS(tcs =>
            {
                // Uses the token-taking overload with the extra-login token instead of the
                // service's own request path.
                YahooContactsAPI.GetAccountInfo(GetExtraAccessToken()).ContinueWithTCS(tcs, profile =>
                {
                    string email = profile.email;
                    string userName = profile.familyName + profile.givenName;
                    tcs.TrySetResult(new AccountInfo() { email = email, userName = userName });
                });
            });
        }

        protected override Task<AccountInfo> GetAccountInfoInternal(MelveRix accessToken)
        {
            return Task<AccountInfo>.Factory.StartNewTCS(tcs =>
            {
                // Queries the profile with the token handed in by the base class.
                YahooContactsAPI.GetAccountInfo(accessToken).ContinueWithTCS(tcs, profile =>
                {
                    string email = profile.email;
                    string userName = profile.familyName + profile.givenName;
                    tcs.TrySetResult(new AccountInfo() { email = email, userName = userName });
                });
            });
        }

        protected override string GetExtraAuthParam()
        {
            // The fragment begins with "&" so it can be appended to an existing query string.
            return string.Format("&prompt=login", Email);
        }
        #endregion
    }
}
