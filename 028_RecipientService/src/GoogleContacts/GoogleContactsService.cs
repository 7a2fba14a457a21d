/*
 * Adapts a Google contacts source to the OAuth2Service base and the IRecipientService interface.
 * Account lookups and contact listing go through GoogleContactsAPI, each wrapped in a task whose
 * completion source is settled from a continuation. Listing walks two paged feeds, connections and
 * other contacts, at once and merges their entries. Token revocation and the extra authorization
 * query string are the Google-specific hooks that the base class calls.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using RecipientService.OAuth2;
using SecureStringOperations;

namespace RecipientService.GoogleContacts
{
    class GoogleContactsService : OAuth2Service, IRecipientService
    {
        public GoogleContactsService(IAuthHandler authHandler, OAuth2Config config) : base(authHandler, config) { }

        /// <summary>
        /// Only the refresh token is passed on; the client id and secret are accepted to match the
        /// base signature but are not used here.
        /// </summary>
        protected override Task RevokeRefreshToken(string clientId, MelveRix secret, MelveRix refreshToken)
        {
            return GoogleContactsOAuth2.RevokeRefreshToken(refreshToken);
        }

        /// <summary>
        /// Passes this service itself as the credential source, whereas the two overloads below
        /// pass an explicit access token.
        /// </summary>
        public Task<AccountInfo> GetAccountInfo()
        {
            return Task<AccountInfo>.Factory.StartNewTCS<AccountInfo>((tcs) =>
            {
                GoogleContactsAPI
                    .GetAccountInfo(this)
                    .ContinueWithTCS(tcs, (info) =>
                    {
                        // Only the first email and the first display name of the profile are used,
                        // so the profile must have at least one of each.
                        tcs.TrySetResult(new AccountInfo
                        {
                            email = info.emails[0].value,
                            userName = info.names[0].displayName
                        });
                    });
            });
        }

        public Task<List<IRecipientEntry>> GetRecipientList(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task<List<IRecipientEntry>>.Factory.StartNewTCS<List<IRecipientEntry>>(
                (tcs) =>
                {
                    // Both feeds start with a null page token and a null list, so each one begins
                    // from its first page with its own fresh list.
                    var tasks = new List<Task<List<IRecipientEntry>>>() {
                        ListConnectionsPages(null, null, cancellationToken),
                        ListOtherContactsPages(null, null, cancellationToken)
                    };
                    var entries = new List<IRecipientEntry>();
                    Task.Factory.ContinueWhenAllTCSTask(tasks.ToArray(), tcs, (ts) =>
                    {
                        // A feed whose task did not run to completion adds nothing here, so the
                        // caller still gets the other feed's entries rather than nothing.
                        foreach (var t in ts)
                        {
                            if (t.Status == TaskStatus.RanToCompletion)
                            {
                                // Entries are appended in task order, so connections come before
                                // other contacts, and duplicates across the two feeds are kept.
                                if (t.Result != null && t.Result.Count > 0)
                                    entries.AddRange(t.Result);
                                else
                                    t.IgnoreExceptions();
                            }
                        }

                        tcs.TrySetResult(entries);
                    });
                });
        }

        /// <summary>
        /// Same mapping as GetAccountInfo, but it uses the token from GetExtraAccessToken instead
        /// of the service's own credentials.
        /// </summary>
        public override Task<AccountInfo> ExtraGetAccountInfo()
        {
            return Task<AccountInfo>.Factory.StartNewTCS<AccountInfo>((tcs) =>
            {
                GoogleContactsAPI
                    .GetAccountInfo(GetExtraAccessToken())
                    .ContinueWithTCS(tcs, (info) =>
                    {
                        tcs.TrySetResult(new AccountInfo
                        {
                            email = info.emails[0].value,
                            userName = info.names[0].displayName
                        });
                    });
            });
        }

        protected override Task<AccountInfo> GetAccountInfoInternal(MelveRix accessToken)
        {
            return Task<AccountInfo>.Factory.StartNewTCS<AccountInfo>((tcs) =>
            {
                GoogleContactsAPI
                    .GetAccountInfo(accessToken)
                    .ContinueWithTCS(tcs, (info) =>
                    {
                        tcs.TrySetResult(new AccountInfo
                        {
                            email = info.emails[0].value,
                            userName = info.names[0].displayName
                        });
                    });
            });
        }

        /// <summary>
        /// Recursive pager: the same entries list is passed down, so every page appends to one
        /// list, and only the last call sets the result.
        /// </summary>
        private Task<List<IRecipientEntry>> ListConnectionsPages(string pageToken, List<IRecipientEntry> entries, CancellationToken cancellation = default(CancellationToken))
        {
            if (entries == null)
                entries = new List<IRecipientEntry>();

            return Task<List<IRecipientEntry>>.Factory.StartNewTCS<List<IRecipientEntry>>((tcs) =>
            {
                GoogleContactsAPI
                    .GetConnections(this, pageToken, cancellation)
                    .ContinueWithTCS(tcs, (connections) =>
                    {
                        // A page may carry no persons; it is skipped, but its next-page token is
                        // still followed.
                        if (connections.persons != null)
                            foreach (var contact in connections.persons)
                            {
                                // A single contact can yield several entries, or none when the
                                // generator returns null.
                                var e = GoogleContactsGenerator.GenerateContactEntries(contact);
                                if (e != null)
                                    entries.AddRange(e.ToArray());
                            }

                        // With three pages this runs three nested calls, and the innermost call's
                        // result flows back up through CompleteWithTCS to the outer task.
                        if (!string.IsNullOrEmpty(connections.nextPageToken))
                        {
                            ListConnectionsPages(connections.nextPageToken, entries, cancellation)
                                .CompleteWithTCS(tcs);
                        }
                        else
                            tcs.TrySetResult(entries);
                    });
            });
        }

        /// <summary>
        /// Mirrors ListConnectionsPages for the other-contacts feed, with the same shared list and
        /// recursion.
        /// </summary>
        private Task<List<IRecipientEntry>> ListOtherContactsPages(string pageToken, List<IRecipientEntry> entries, CancellationToken cancellation = default(CancellationToken))
        {
            if (entries == null)
                entries = new List<IRecipientEntry>();

            return Task<List<IRecipientEntry>>.Factory.StartNewTCS<List<IRecipientEntry>>((tcs) =>
            {
                GoogleContactsAPI
                    .GetOtherContacts(this, pageToken, cancellation)
                    .ContinueWithTCS(tcs, (otherContacts) =>
                    {
                        if (otherContacts.persons != null)
                            foreach (var other in otherContacts.persons)
                            {
                                var e = GoogleContactsGenerator.GenerateContactEntries(other);
                                if (e != null)
                                    entries.AddRange(e.ToArray());
                            }

                        if (!string.IsNullOrEmpty(otherContacts.nextPageToken))
                        {
                            ListOtherContactsPages(otherContacts.nextPageToken, entries, cancellation)
                                .CompleteWithTCS(tcs);
                        }
                        else
                            tcs.TrySetResult(entries);
                    });
            });
        }

        protected override string GetExtraAuthParam()
        {
            return string.Format("&access_type=offline&approval_prompt=force&login_hint={0}", Email);
        }
    }
}
