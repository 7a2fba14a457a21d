/*
 * Builds the contact list (chats and team channels) for a Teams-backed messaging service through
 * the TeamsAPI helpers, with sign-in handled by the OAuth2Service base class. Connect signs in
 * silently and then fills FriendList. GetFriendList swaps in a new empty list and runs GetChat and
 * GetChannel concurrently, and both append to that shared list under friendListLock. Chats with a
 * topic are added at once, while chats without one wait for a member lookup that builds their
 * label. Channels are labelled with their team's name, using a team id parsed from each channel's
 * web URL.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IMService.OAuth2;

namespace IMService.Teams
{
    internal class TeamsService : OAuth2Service, IIMService
    {
        #region Properties

        /// <summary>
        /// Replaced by a new list on every GetFriendList call, so a reader during a refresh sees a
        /// partly filled list.
        /// </summary>
        public List<IFriend> FriendList { get; private set; }

        /// <summary>
        /// Serialises the adds made from the concurrent continuations in GetChat and GetChannel;
        /// reads of FriendList do not take it.
        /// </summary>
        private readonly object friendListLock = new object();
        #endregion

        #region Constructor

        public TeamsService(IAuthHandler authHandler, OAuth2Config oauth2Config)
            : base(authHandler, oauth2Config)
        {
        }

        #endregion

        #region IIMService

        public Task Connect()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                // The friend list is requested only from the continuation of LoginSilent, so the
                // Teams calls run after sign-in; the returned task finishes with GetFriendList.
                LoginSilent().ContinueWithTCS(tcs, () =>
                {
                    GetFriendList().CompleteWithTCS(tcs);
                });
            });
        }

        public Task DisConnect()
        {
            // There is nothing to tear down, so an already-completed task is returned.
            return Task.Factory.CompletedTask();
        }

        /// <summary>
        /// Gets account information.
        /// </summary>
        /// <returns> User Name, Email, ID </returns>
        public Task<AccountInfo> GetAccountInfo()
        {
            return Task<AccountInfo>.Factory.StartNewTCS(tcs =>
            {
                TeamsAPI.GetUser(this).ContinueWithTCS(tcs, (userInfo) =>
                {
                    // Only mail is coalesced, so email is an empty string rather than null when
                    // the user has no mail address.
                    tcs.SetResult(new AccountInfo
                    {
                        userName = userInfo.displayName,
                        email = userInfo.mail ?? string.Empty,
                        id = userInfo.id
                    });
                });
            });
        }

        public int GetMaximumMessageLength()
        {
            // A fixed limit; SendMessage here does not enforce it.
            return 140;
        }

        public string MakeMessageText(string message, string filename, string uri)
        {
            // For example, message "hi", filename "a.txt" and uri "u" give "hi | a.txt | u".
            return $"{message} | {filename} | {uri}";
        }

        public Task SendMessage(IFriend friend, string message)
        {
            return TeamsAPI.SendMessage(this, friend.Id, message);
        }
        #endregion

        #region PrivateMethods
        public Task GetFriendList()
        {
            // Cleared before the lookups start, so a repeated call discards the earlier entries
            // instead of duplicating them.
            FriendList = new List<IFriend>();
            return Task.Factory.StartNewTCS(tcs =>
            {
                var friendTasks = new List<Task> { GetChat(), GetChannel() };
                // The callback ignores the individual results of the chat and channel tasks and
                // only signals that both have finished.
                Task.Factory.ContinueWhenAllTCSTask(friendTasks.ToArray(), tcs, (tasks) =>
                {
                    tcs.TrySetResult();
                });
            });
        }

        /// <summary>
        /// Gets chat friend list.
        /// </summary>
        /// <returns> Task result </returns>
        private Task GetChat()
        {
            return Task.Factory.StartNewTCS(tcs =>
            { 
                // The signed-in user's display name is needed later to leave the user out of
                // member-based chat labels.
                TeamsAPI.GetUser(this).ContinueWithTCS(tcs, (user) =>
                {
                    TeamsAPI.GetChats(this).ContinueWithTCS(tcs, (chats) =>
                    {
                        var getMemberTask = new List<Task<ConversationMember[]>>();
                        Dictionary<string, Task<ConversationMember[]>> getMemberTaskDic = new Dictionary<string, Task<ConversationMember[]>>();

                        foreach (var chat in chats)
                        {
                            //Exclude meetings
                            if (!chat.id.Contains("meeting"))
                            {
                                if (string.IsNullOrEmpty(chat.topic))
                                {
                                    // A chat without a topic has no name to show, so its members
                                    // are fetched to build one; the dictionary keyed by chat id
                                    // ties each lookup back to its chat.
                                    var getmembersTask = TeamsAPI.GetConversationMembers(this, "chats", chat.id);
                                    getMemberTask.Add(getmembersTask);
                                    getMemberTaskDic.Add(chat.id, getmembersTask);
                                }
                                else
                                {
                                    lock (friendListLock)
                                    {
                                        FriendList.Add(new TeamsChat(chat.id, chat.topic));
                                    }
                                }
                            }
                        }

                        // When no member lookups are pending, the task completes straight away.
                        if (getMemberTask.Count > 0)
                        {
                            Task.Factory.ContinueWhenAllTCSTask(getMemberTask.ToArray(), tcs, (tasks) =>
                            {
                                foreach (var getMemberResult in getMemberTaskDic)
                                {
                                    // Lookups that did not run to completion are skipped, so their
                                    // chats get no entry.
                                    if (getMemberResult.Value.Status == TaskStatus.RanToCompletion)
                                    {
                                        var conversationMemberArray = getMemberResult.Value.Result;
                                        int extraMemberCount = 0;

                                        // A chat that returns one member or none produces no
                                        // entry.
                                        if (conversationMemberArray.Length > 1)
                                        {
                                            string lineMemberList = string.Empty;
                                            int maxDisplayMemberCnt = 0;
                                            // Members are compared by display name, so anyone who
                                            // shares the user's name is also left out. With
                                            // members Me, A, B, C, D and E, the loop builds
                                            // "A,B,C," and counts two extras.
                                            for (int i = 0; i < conversationMemberArray.Length; i++)
                                            {
                                                if (conversationMemberArray[i].displayName != user.displayName)
                                                {
                                                    if (maxDisplayMemberCnt < 3)
                                                    {
                                                        lineMemberList += conversationMemberArray[i].displayName + ",";
                                                        maxDisplayMemberCnt++;
                                                    }
                                                    else
                                                    {
                                                        extraMemberCount++;
                                                    }
                                                }
                                            }
                                            if (extraMemberCount > 0)
                                            {
                                                // Continuing the example, the label becomes
                                                // "A,B,C,+2".
                                                lineMemberList += $"+{extraMemberCount}";
                                            }
                                            // Removes only leading and trailing commas: "A,B,"
                                            // becomes "A,B", while "A,B,C,+2" keeps its inner
                                            // commas.
                                            lineMemberList = lineMemberList.Trim(',');

                                            lock (friendListLock)
                                            {
                                                FriendList.Add(new TeamsChat(getMemberResult.Key, lineMemberList));
                                            }
                                        }
                                    }
                                }
                                tcs.TrySetResult();
                            });
                        }
                        else
                        {
                            tcs.TrySetResult();
                        }
                    });

                });

            });
        }

        /// <summary>
        /// Gets channel list.
        /// </summary>
        /// <returns> Task result </returns>
        private Task GetChannel()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                TeamsAPI.GetTeams(this).ContinueWithTCS(tcs, (teams) =>
                {
                    var getChannelTask = new List<Task<Channel[]>>();
                    // Maps each team id to its display name. For a repeated id, the first name is
                    // kept and that team's channels are still requested again.
                    var teamIdNameDic = new Dictionary<string, string>();

                    foreach (var team in teams)
                    {
                        if (!string.IsNullOrEmpty(team.id))
                        {
                            if (!teamIdNameDic.ContainsKey(team.id))
                            {
                                teamIdNameDic.Add(team.id, team.displayName);
                            }
                            
                            var channels = TeamsAPI.GetChannels(this, team.id);
                            // A null channel task is left out, so that team contributes no
                            // channels.
                            if (channels != null)
                            {
                                getChannelTask.Add(channels);
                            }
                        }
                    }

                    if (getChannelTask.Count > 0)
                    {
                        Task.Factory.ContinueWhenAllTCSTask(getChannelTask.ToArray(), tcs, (tasks) =>
                        {
                            foreach (var task in tasks)
                            {
                                // The team id is parsed once, from the first channel that has an
                                // id, and is reused for the rest of that task's channels.
                                string teamId = string.Empty;
                                foreach (var channel in task.Result)
                                {
                                    if (!string.IsNullOrEmpty(channel.id))
                                    {
                                        if (string.IsNullOrEmpty(teamId))
                                        {
                                            // The id sits between "groupId=" (8 characters, hence
                                            // the +8) and "&tenantId". For
                                            // "...groupId=abc&tenantId=..." the substring runs
                                            // from just after '=' for lastIndex - index
                                            // characters, giving "abc".
                                            int index = channel.webUrl.IndexOf("groupId=") + 8;
                                            int lastIndex = channel.webUrl.IndexOf("&tenantId");

                                            teamId = channel.webUrl.Substring(index, lastIndex - index);
                                        }

                                        lock (friendListLock)
                                        {
                                            // The team name lookup requires the id parsed from the
                                            // URL to match an id returned by GetTeams.
                                            FriendList.Add(new TeamsChannel(teamId, channel.id, teamIdNameDic[teamId], channel.displayName));
                                        }
                                    }
                                }
                            }
                            tcs.TrySetResult();
                        });
                    }
                    else
                    {
                        tcs.TrySetResult();
                    }

                });
            });
        }

      
        #endregion

    }
}
