/*
 * Logs in to Google Chat over OAuth2 and builds a friend list from named spaces and from
 * direct-message partners. Connect runs three steps in order: LoginSilent, then GetSpaces, then
 * GeDirectFriends. GetSpaces resets and fills _friendList and _directSpaceList. GeDirectFriends
 * loads contacts from two paged listings into _contactsList, then resolves each direct space's
 * partner to a name through GetDirectFriend. GeDirectFriends reads _directSpaceList, and
 * GetDirectFriend reads _contactsList, so the steps must run in this order.
 */
using IMService.OAuth2;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace IMService.GoogleChat
{
    #region services
    internal class GoogleChatService : OAuth2Service, IIMService
    {
        /// <summary>
        /// Holds both named spaces and resolved direct partners. GetSpaces replaces it, and
        /// concurrent GetDirectFriend calls add to it under a lock.
        /// </summary>
        private List<IFriend> _friendList;
        /// <summary>
        /// Names of DIRECT_MESSAGE spaces gathered by GetSpaces; GeDirectFriends resolves each one
        /// to a friend.
        /// </summary>
        private List<string> _directSpaceList;
        /// <summary>
        /// Merged people from connections and other contacts. It stays null until GeDirectFriends
        /// fetches them, and GetDirectFriend iterates it, so it must be set before that method
        /// runs.
        /// </summary>
        private List<Person> _contactsList;
        public GoogleChatService(IAuthHandler handler, OAuth2Config oauth2Config) : base(handler, oauth2Config)
        {
        }

        /// <summary>
        /// Returns the current list instance, which is null before the first GetSpaces call.
        /// </summary>
        public List<IFriend> FriendList { get { return _friendList; } }

        public Task Connect()
        {
            // The returned task completes only when the direct-friend step finishes, so the friend
            // list is fully built by then.
            return Task.Factory.StartNewTCS((tcs) =>
            {
                LoginSilent().ContinueWithTCS(tcs, () =>
                {
                    GetSpaces().ContinueWithTCS(tcs, () =>
                    {
                        GeDirectFriends().CompleteWithTCS(tcs);
                    });
                });
            });
        }

        public Task DisConnect()
        {
            // do nothing
            return Task.Factory.CompletedTask();
        }

        public Task<AccountInfo> GetAccountInfo()
        {
            return Task<AccountInfo>.Factory.StartNewTCS((tcs) =>
            {
                // Maps the user-info fields name, email and sub onto the account name, email and
                // id.
                GoogleChatAPI.GetUser(this).ContinueWithTCS(tcs, (userInfo) =>
                {
                    tcs.SetResult(new AccountInfo()
                    {
                        userName = userInfo.name,
                        email = userInfo.email,
                        id = userInfo.sub,
                    });
                });
            });
        }

        public int GetMaximumMessageLength()
        {
            return 140;
        }

        /// <summary>
        /// Joins the three parts with " | " separators; for example "hi", "a.txt" and "u" give "hi
        /// | a.txt | u". A null argument is concatenated as empty text.
        /// </summary>
        public string MakeMessageText(string message, string filename, string uri)
        {
            return message + " | " + filename + " | " + uri;
        }

        public Task SendMessage(IFriend friend, string message)
        {
            // Sends to friend.Id as given and returns the API task unchanged.
            return GoogleChatAPI.SendMessage(this, friend.Id, message);
        }

        public Task GetSpaces()
        {
            // Both lists are replaced synchronously before the task starts, so callers never see
            // entries from an earlier run mixed in.
            _friendList = new List<IFriend>();
            _directSpaceList = new List<string>();

            return Task.Factory.StartNewTCS((tcs) =>
            {
                GoogleChatAPI.ListSpaces(this).ContinueWithTCS(tcs, (contacts) =>
                {
                    try
                    {
                        foreach (var space in contacts.spaces)
                        {
                            // Only SPACE and DIRECT_MESSAGE types are used; any other type is
                            // ignored.
                            if (space.spaceType.Equals("SPACE"))
                            {
                                _friendList.Add(new GoogleChatSpace(space.name, space.displayName));
                            }
                            else if (space.spaceType.Equals("DIRECT_MESSAGE"))
                            {
                                _directSpaceList.Add(space.name);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // The result is set even if the loop threw, so Connect goes on with whatever
                    // was collected up to that point.
                    tcs.TrySetResult();
                });
            });
        }

        public Task GetDirectFriend(string spaceName)
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                GoogleChatAPI.ListMembers(this, spaceName).ContinueWithTCS(tcs, (membershipList) =>
                {
                    bool isEmpty = true;
                    foreach (var membership in membershipList.memberships)
                    {
                        // A membership name carries the member id after its last slash; for
                        // "a/b/123" the id is "123". A name with no slash is skipped.
                        int pos = membership.name.LastIndexOf('/');
                        if (pos != -1)
                        {
                            var authId = membership.name.Substring(pos + 1);
                            // Skips the signed-in user's own membership, so only the other
                            // participant is resolved.
                            if (authId.Equals(_authHandler.AuthId) == false)
                            {
                                isEmpty = false;
                                Person person = null;

                                // Linear search for a contact whose metadata source id equals the
                                // member id; the first match ends both loops.
                                foreach (var p in _contactsList)
                                {
                                    foreach (var source in p.metadata.sources)
                                    {
                                        if (source.id.Equals(authId))
                                        {
                                            person = p;
                                            break;
                                        }
                                    }
                                    if (person != null)
                                    {
                                        break;
                                    }
                                }

                                if (person != null)
                                {
                                    // Prefers the first display name and falls back to the first
                                    // email. If neither gives text, no friend is added.
                                    string name = string.Empty;
                                    if (person.names != null && person.names.Length > 0)
                                    {
                                        name = person.names[0].displayName;
                                    }
                                    else if (person.emails != null && person.emails.Length > 0)
                                    {
                                        name = person.emails[0].value;
                                    }

                                    if (string.IsNullOrEmpty(name) == false)
                                    {
                                        lock (_friendList)
                                        {
                                            _friendList.Add(new GoogleChatSpace(spaceName, name));
                                        }
                                    }
                                }
                                // Completes on the first member other than the user, whether or
                                // not a match was found. Later members are still processed, but
                                // TrySetResult ignores repeat calls.
                                tcs.TrySetResult();
                            }
                        }
                    }

                    // Covers a space whose only parseable member is the user, or one with no
                    // members, so the task still completes.
                    if (isEmpty)
                    {
                        tcs.TrySetResult();
                    }
                });
            });
        }

        public Task GeDirectFriends()
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                // Without an auth id no member can be told apart from the user, so the whole step
                // is skipped, as it is when there are no direct spaces.
                if (string.IsNullOrEmpty(_authHandler.AuthId) == false && _directSpaceList.Count > 0)
                {
                    // Both contact listings start at once, each from its first page with a fresh
                    // accumulator.
                    List<Task<List<Person>>> taskList = new List<Task<List<Person>>>()
                    {
                        ListConnectionsPages(null, null),
                        ListOtherContactsPages(null, null),
                    };
                    Task.Factory.ContinueWhenAllTCSTask(taskList.ToArray(), tcs, (ctasks) =>
                    {
                        // Rebuilt on every call. A failed listing adds nothing, and a completed
                        // listing with no people is passed to IgnoreExceptions instead.
                        _contactsList = new List<Person>();
                        foreach (var ctask in ctasks)
                        {
                            if (ctask.Status == TaskStatus.RanToCompletion)
                            {
                                if (ctask.Result != null && ctask.Result.Count > 0)
                                {
                                    _contactsList.AddRange(ctask.Result);
                                }
                                else
                                {
                                    ctask.IgnoreExceptions();
                                }
                            }
                        }
                        var spaceTaskList = new List<Task>();
                        // Starts one lookup per direct space; these run together and add to
                        // _friendList under its lock.
                        foreach (var space in _directSpaceList)
                        {
                            spaceTaskList.Add(GetDirectFriend(space));
                        }
                        // Finishes the outer task once every lookup has ended.
                        Task.Factory.ContinueWhenAllTCSTask(spaceTaskList.ToArray(), tcs, (tasks) =>
                        {
                            tcs.TrySetResult();
                        });
                    });
                }
                else
                {
                    tcs.TrySetResult();
                }
            });
        }

        /// <summary>
        /// Fetches pages recursively, sharing one entries list. For example, page one returns 2
        /// people and a token, and page two returns 1 person and no token, so the first task
        /// completes with 3 entries passed up through CompleteWithTCS.
        /// </summary>
        private Task<List<Person>> ListConnectionsPages(string pageToken, List<Person> entries)
        {
            if (entries == null)
            {
                entries = new List<Person>();
            }
            return Task<List<Person>>.Factory.StartNewTCS((tcs) =>
            {
                GoogleChatAPI.GetConnections(this, pageToken).ContinueWithTCS(tcs, (contacts) =>
                {
                    foreach (var connection in contacts.persons)
                    {
                        entries.Add(connection);
                    }
                    if (string.IsNullOrEmpty(contacts.nextPageToken) == false)
                    {
                        ListConnectionsPages(contacts.nextPageToken, entries).CompleteWithTCS(tcs);
                    }
                    else
                    {
                        tcs.TrySetResult(entries);
                    }
                });
            });
        }

        /// <summary>
        /// Same paging scheme as ListConnectionsPages, applied to the other-contacts listing.
        /// </summary>
        private Task<List<Person>> ListOtherContactsPages(string pageToken, List<Person> entries)
        {
            if (entries == null)
            {
                entries = new List<Person>();
            }
            return Task<List<Person>>.Factory.StartNewTCS((tcs) =>
            {
                GoogleChatAPI.ListOtherContacts(this, pageToken).ContinueWithTCS(tcs, (otherContacts) =>
                {
                    foreach (var connection in otherContacts.persons)
                    {
                        entries.Add(connection);
                    }
                    if (string.IsNullOrEmpty(otherContacts.nextPageToken) == false)
                    {
                        ListOtherContactsPages(otherContacts.nextPageToken, entries).CompleteWithTCS(tcs);
                    }
                    else
                    {
                        tcs.TrySetResult(entries);
                    }
                });
            });
        }
    }
    #endregion
}
