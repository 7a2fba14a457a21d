/*
 * Gathers recipients and account details from an Outlook contacts source through
 * OutlookContactsAPI, on top of an OAuth2 base class. Each public method builds its task with
 * StartNewTCS and chains API calls with ContinueWithTCS, passing along a completion source that
 * the inner lambda completes with TrySetResult. GetRecipientList runs three sources in parallel
 * and merges them without duplicates: the default contact list, directory users, and the contacts
 * of every folder. Contact and user lists are read page by page, and each page follows nextLink
 * into one list shared by that call until no link remains.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using RecipientService.Facade.Model;
using RecipientService.OAuth2;
using RecipientService.Providers.OutlookContacts.Model;

namespace RecipientService.OutlookContacts
{
    /// <summary>
    /// Most API calls receive the service instance itself, so the auth handler and config given to
    /// the base constructor are what those calls work with.
    /// </summary>
    internal class OutlookContactsService : OAuth2Service, IRecipientService
    {
        public OutlookContactsService(IAuthHandler authHandler, OAuth2Config config) : base(authHandler, config)
        {
        }

        /// <summary>
        /// Reports the signed-in account, falling back to userPrincipalName when mail is null or
        /// empty; for example, an empty mail and a userPrincipalName of "x" give an email of "x".
        /// </summary>
        public Task<AccountInfo> GetAccountInfo()
        {
            return Task<AccountInfo>.Factory.StartNewTCS<AccountInfo>(
                tcs =>
                {
                    OutlookContactsAPI.GetAccountInfo(this).ContinueWithTCS(
                        tcs,
                        accountInfo =>
                        {
                            var email = accountInfo.mail;
                            if (string.IsNullOrEmpty(accountInfo.mail))
                            {
                                email = accountInfo.userPrincipalName;
                            }
                            tcs.TrySetResult(new AccountInfo
                            {
                                email = email,
                                userName = accountInfo.displayName
                            });
                        });
                });
        }

        /// <summary>
        /// The three source tasks are created and started before the outer task is built, so they
        /// run concurrently. A failing source does not fail the whole list: only tasks that ran to
        /// completion contribute entries, and faulted or cancelled ones are passed over.
        /// </summary>
        public Task<List<IRecipientEntry>> GetRecipientList(CancellationToken cancellationToken = new CancellationToken())
        {
            var taskList = new List<Task<List<IRecipientEntry>>>();
            taskList.Add(GetContactsList(string.Empty, cancellationToken));
            taskList.Add(GetUsersList(cancellationToken));
            taskList.Add(GetContactsListInFolders(cancellationToken));
            return Task<List<IRecipientEntry>>.Factory.StartNewTCS<List<IRecipientEntry>>(
                tcs =>
                {
                    Task.Factory.ContinueWhenAllTCSTask(
                        taskList.ToArray(),
                        tcs,
                        tasks =>
                        {
                            var entries = new List<IRecipientEntry>();
                            foreach (var task in tasks)
                            {
                                switch (task.Status)
                                {
                                    case TaskStatus.RanToCompletion:
                                        foreach (var entry in task.Result)
                                        {
                                            // Duplicates are matched on first name, last name and
                                            // email together, with a linear scan of everything
                                            // kept so far. Because taskList is walked in order, a
                                            // default-list contact wins over an identical user
                                            // entry, and both win over a folder contact.
                                            if (
                                                            !entries.Exists(
                                                                x =>
                                                                    x.FirstName == entry.FirstName &&
                                                                    x.LastName == entry.LastName &&
                                                                    x.EmailItem.email == entry.EmailItem.email)
                                                )
                                            {
                                                entries.Add(entry);
                                            }
                                        }
                                        break;
                                    // Reading InnerExceptions touches the task's Exception, which
                                    // marks the fault as observed so that it is dropped here
                                    // rather than raised later as an unobserved task exception.
                                    case TaskStatus.Faulted:
                                        { var _ = task.Exception.InnerExceptions; }
                                        break;
                                }
                            }
                            // This is reached even when every source failed, and then the result
                            // is an empty list rather than a fault.
                            tcs.TrySetResult(entries);
                        });
                }
                );
        }

        /// <summary>
        /// An empty id reads the default contact list, which is how GetRecipientList calls it;
        /// folder ids come from GetContactsListInFolders. One entries list is created per call and
        /// filled by every page of that call.
        /// </summary>
        public Task<List<IRecipientEntry>> GetContactsList(string id, CancellationToken cancellationToken = new CancellationToken())
        {
            return Task<List<IRecipientEntry>>.Factory.StartNewTCS<List<IRecipientEntry>>(
                tcs =>
                {
                    var entries = new List<IRecipientEntry>();
                    ListContactPages(tcs, id, null, entries, cancellationToken);
                });
        }

        /// <summary>
        /// Called first with a null nextPageToken and then once for each further page, always with
        /// the same tcs and entries list. The result is set only after the last page, the one whose
        /// nextLink is null or empty.
        /// </summary>
        public void ListContactPages(TaskCompletionSource<List<IRecipientEntry>> tcs, string id, string nextPageToken, List<IRecipientEntry> entries, CancellationToken cancellationToken = new CancellationToken())
        {
            OutlookContactsAPI.GetAllContacts(this, id, nextPageToken, cancellationToken).ContinueWithTCS(
                        tcs,
                        contacts =>
                        {
                            for (var i = 0; i < contacts.entries.Length; i++)
                            {
                                // The generator can return null, and such contacts are skipped;
                                // otherwise one contact may expand into several recipient entries.
                                var entry = OutlookContactsGenerator.GenerateContactEntries(contacts.entries[i]);
                                if (entry != null)
                                {
                                    entries.AddRange(entry.ToArray());
                                }
                            }
                            if (!string.IsNullOrEmpty(contacts.nextLink))
                            {
                                // The return is needed so the completion source is not completed
                                // with a partial list while later pages are still being fetched.
                                ListContactPages(tcs, id, contacts.nextLink, entries, cancellationToken);
                                return;
                            }
                            tcs.TrySetResult(entries);
                        });
        }

        /// <summary>
        /// Same paging scheme as GetContactsList, applied to directory users, with no folder id.
        /// </summary>
        public Task<List<IRecipientEntry>> GetUsersList(CancellationToken cancellationToken = new CancellationToken())
        {
            return Task<List<IRecipientEntry>>.Factory.StartNewTCS<List<IRecipientEntry>>(
                tcs =>
                {
                    var entries = new List<IRecipientEntry>();
                    ListUserPages(tcs, null, entries, cancellationToken);
                });
        }

        /// <summary>
        /// Mirrors ListContactPages: the first call passes a null token, each later page appends to
        /// the shared entries, and the result is set once nextLink is null or empty.
        /// </summary>
        public void ListUserPages(TaskCompletionSource<List<IRecipientEntry>> tcs, string nextPageToken, List<IRecipientEntry> entries, CancellationToken cancellationToken = new CancellationToken())
        {
            OutlookContactsAPI.GetAllUsers(this, nextPageToken, cancellationToken).ContinueWithTCS(
                        tcs,
                        userslist =>
                        {
                            for (var i = 0; i < userslist.users.Length; i++)
                            {
                                // As with contacts, a null result skips the user and a non-null
                                // one may add several entries.
                                var entry = OutlookContactsGenerator.GenerateUsersEntries(userslist.users[i]);
                                if (entry != null)
                                {
                                    entries.AddRange(entry.ToArray());
                                }
                            }
                            if (!string.IsNullOrEmpty(userslist.nextLink))
                            {
                                ListUserPages(tcs, userslist.nextLink, entries, cancellationToken);
                                return;
                            }

                            tcs.TrySetResult(entries);
                        });
        }

        /// <summary>
        /// Works in two stages: it fetches the folder list, then starts GetContactsList for every
        /// folder at the same time and concatenates what succeeds. Entries are not deduplicated
        /// here, and a contact found in two folders appears twice until GetRecipientList's merge
        /// removes it.
        /// </summary>
        public Task<List<IRecipientEntry>> GetContactsListInFolders(CancellationToken cancellationToken = new CancellationToken())
        {
            return Task<List<IRecipientEntry>>.Factory.StartNewTCS<List<IRecipientEntry>>(tcs =>
            {
                OutlookContactsAPI.GetAllContactsFolder(this, cancellationToken).ContinueWithTCS(
                            tcs,
                            folderslist =>
                            {
                                var entries = new List<IRecipientEntry>();

                                var taskList = new List<Task<List<IRecipientEntry>>>();
                                // Each folder's task runs its own paging with its own entries
                                // list, so the per-folder calls share no state until they are
                                // combined below.
                                foreach (var f in folderslist.folders)
                                {
                                    taskList.Add(GetContactsList(f.id, cancellationToken));
                                }

                                // Without this check an empty folder list would reach
                                // ContinueWhenAllTCSTask with no tasks. Instead, the result is set
                                // at once to an empty list.
                                if (taskList.Count > 0)
                                {
                                    Task.Factory.ContinueWhenAllTCSTask(
                                        taskList.ToArray(),
                                        tcs,
                                        tasks =>
                                        {
                                            foreach (var task in tasks)
                                            {
                                                switch (task.Status)
                                                {
                                                    case TaskStatus.RanToCompletion:
                                                        // Folder results are appended in the order of
                                                        // folderslist.folders. Faulted folders are skipped
                                                        // in the same way as in GetRecipientList, so one bad
                                                        // folder leaves the others' contacts in place.
                                                        entries.AddRange(task.Result);
                                                        break;
                                                    case TaskStatus.Faulted:
                                                        { var _ = task.Exception.InnerExceptions; }
                                                        break;
                                                }
                                            }
                                            tcs.TrySetResult(entries);
                                        });
                                }
                                else
                                {
                                    tcs.TrySetResult(entries);
                                }
                            });
            });
        }

        /// <summary>
        /// Same mapping and fallback as GetAccountInfo, but it reads the account that goes with
        /// GetExtraAccessToken() rather than passing the service itself.
        /// </summary>
        public override Task<AccountInfo> ExtraGetAccountInfo()
        {
            return Task<AccountInfo>.Factory.StartNewTCS<AccountInfo>(
                tcs =>
                {
                    OutlookContactsAPI.GetAccountInfo(GetExtraAccessToken()).ContinueWithTCS(
                            tcs,
                            accountInfo =>
                            {
                                var email = accountInfo.mail;
                                if (string.IsNullOrEmpty(email))
                                {
                                    email = accountInfo.userPrincipalName;
                                }
                                tcs.TrySetResult(new AccountInfo
                                {
                                    email = email,
                                    userName = accountInfo.displayName
                                });
                            });
                });
        }

        /// <summary>
        /// Lets the base class look up account details for an access token it supplies. The
        /// mail-or-userPrincipalName rule matches the other account-info methods.
        /// </summary>
        protected override Task<AccountInfo> GetAccountInfoInternal(SecureStringOperations.MelveRix accessToken)
        {
            return Task<AccountInfo>.Factory.StartNewTCS<AccountInfo>(
                tcs =>
                {
                    OutlookContactsAPI.GetAccountInfo(accessToken).ContinueWithTCS(
                            tcs,
                            accountInfo =>
                            {
                                var email = accountInfo.mail;
                                if (string.IsNullOrEmpty(email))
                                {
                                    email = accountInfo.userPrincipalName;
                                }
                                tcs.TrySetResult(new AccountInfo
                                {
                                    email = email,
                                    userName = accountInfo.displayName
                                });
                            });
                });
        }

        /// <summary>
        /// Builds extra query parameters for the authorization request: login_hint carries the
        /// current Email and prompt=login asks for a fresh sign-in. With Email "x" the result is
        /// "&amp;login_hint=x&amp;prompt=login". Email is inserted as is, with no encoding applied
        /// here.
        /// </summary>
        protected override string GetExtraAuthParam()
        {
            return string.Format("&login_hint={0}&prompt=login", Email);
        }

    }
}
