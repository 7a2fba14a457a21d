/*
 * Connects to Slack through an OAuth2 base class. Connect logs in silently, then loads the contact
 * list into a cached friend list that FriendList exposes. Each asynchronous method creates its
 * task through the TaskExtension helpers and settles it from continuations of the Slack or OAuth2
 * API calls. Token exchange uses the user token when one is present and wraps it locally as a
 * token that never needs a real refresh. Sending opens a direct-message channel first and posts
 * into it, and account info falls back to the real name when no email is given.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using IMService.OAuth2;
using TaskExtension;

namespace IMService.Slack
{
    class SlackService : OAuth2Service, IIMService
    {
        /// <summary>
        /// Stays null until GetFriends has run, so FriendList returns null before Connect
        /// completes.
        /// </summary>
        List<IFriend> _friendList;
        public SlackService(IAuthHandler authHandler, OAuth2Config oauth2Config):base(authHandler, oauth2Config) { }


        /// <summary>
        /// Friends are loaded only after LoginSilent succeeds, and the returned task settles from
        /// the GetFriends task.
        /// </summary>
        public Task Connect()
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                this.LoginSilent().ContinueWithTCS(tcs, () =>
                {
                    this.GetFriends().CompleteWithTCS(tcs);
                });
            });
        }

        Task GetFriends()
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                SlackAPI.GetContactsList(this).ContinueWithTCS(tcs, (contacts) =>
                {
                    // Each call builds a new list, replacing the previous one instead of merging
                    // into it.
                    _friendList = new List<IFriend>();
                    // If reading a member throws, the error is ignored, the list keeps the members
                    // added so far, and the task still completes successfully.
                    try
                    {
                        foreach (SlackUserInfo member in contacts.members)
                        {
                            // Deleted accounts are left out of the friend list.
                            if (member.deleted)
                            {
                                continue;
                            }
                            _friendList.Add(new SlackFriend(member.id, member.profile.first_name, member.profile.last_name));
                        }
                    }
                    catch (Exception ) { }
                    tcs.TrySetResult();
                });
            });
        }

        /// <summary>
        /// Settles the result by checking the exchange task's status directly rather than relying
        /// on a success-only continuation.
        /// </summary>
        protected override Task<OAuth2Token> GetAuthenticateToken(string code, string callback)
        {
            return Task<OAuth2Token>.Factory.StartNewTCS<OAuth2Token>((tcs) =>
            {
                OAuth2API.GetAuthenticateToken(_config.tokenURL, _config.clientId, _config.secret, code, callback)
                    .ContinueWithTCSTask(tcs, (task) =>
                    {
                        switch(task.Status)
                        {
                            case TaskStatus.RanToCompletion:
                                // Prefers the user-level token when it is non-null and non-empty;
                                // otherwise the top-level access token is used.
                                if (task.Result.authedUser != null && task.Result.authedUser.accessToken != null && !task.Result.authedUser.accessToken.IsEmpty)
                                {
                                    RefreshAuthenticateToken(task.Result.authedUser.accessToken).CompleteWithTCS(tcs);
                                }
                                else
                                {
                                    RefreshAuthenticateToken(task.Result.accessToken).CompleteWithTCS(tcs);
                                }
                                break;
                            case TaskStatus.Faulted:
                                AggregateException e = task.Exception;
                                // Passes on the inner exception, so callers see the original error
                                // rather than an AggregateException.
                                tcs.TrySetException(e.InnerException);
                                break;
                            case TaskStatus.Canceled:
                                tcs.TrySetCanceled();
                                break;
                        }
                    });
            });

        }

        /// <summary>
        /// Makes no network call: the given token becomes both the access and refresh token, with
        /// the largest int as its expiry.
        /// </summary>
        protected override Task<OAuth2Token> RefreshAuthenticateToken(SecureStringOperations.MelveRix refreshToken)
        {

            return Task<OAuth2Token>.Factory.StartNewTCS((tcs) =>
            {
                OAuth2Token token = new OAuth2Token();
                token.accessToken = refreshToken;
                token.refreshToken = refreshToken;
                token.expiresIn = int.MaxValue;
                token.tokenType = "Bear";

                tcs.TrySetResult(token);
            });
        }

        protected override Uri GetAuthenticateRequestURL(string localCallback)
        {
            return OAuth2API.GetAuthenticateRequestURL_2(_config.authURL, _config.clientId, _config.scope, localCallback, _config.extraAuthParam);
        }

        /// <summary>
        /// Has nothing to tear down, so it returns an already completed task.
        /// </summary>
        public Task DisConnect()
        {

            return Task.Factory.CompletedTask();

        }

        public List<IFriend> FriendList
        {
            get { return _friendList; }
        }

        public int GetMaximumMessageLength()
        {
            return 140;
        }

        /// <summary>
        /// For message "hi", filename "a.txt" and uri "u" the result is "hi | a.txt | u"; a null
        /// argument concatenates as an empty string.
        /// </summary>
        public string MakeMessageText(string message, string filename, string uri)
        {

            return message + " | " + filename + " | " + uri;
        }

        public Task SendMessage(IFriend friend, String message)
        {

            return Task.Factory.StartNewTCS((tcs) =>
            {

                // The friend's Id is used to open a direct-message channel, whose id then
                // addresses the message.
                SlackAPI.OpenDMChannel(this, friend.Id)
                    .ContinueWithTCS(tcs, (imOpenResponse) =>
                    { // 1:1 Message
                        // A response without a channel throws here, and that exception is set on
                        // the returned task.
                        try
                        {
                            string channelId = imOpenResponse.channel.id;
                            SlackAPI.SendMessage(this, channelId, message).CompleteWithTCS(tcs);
                        }
                        catch (Exception e)
                        {
                            tcs.TrySetException(e);
                        }
                    });
            });
        }

        public Task<AccountInfo> GetAccountInfo()
        {
            return Task<AccountInfo>.Factory.StartNewTCS((tcs) =>
            {
                SlackAPI.GetAccountInfo(this).ContinueWithTCS(tcs, (info) =>
                {
                    AccountInfo emailInfo;
                    SetAccountInfo(out emailInfo, info);
                    tcs.TrySetResult(emailInfo);
                });;
            });
        }
        /// <summary>
        /// Reads each field separately, so a missing user or profile leaves the remaining fields as
        /// empty strings.
        /// </summary>
        static private void SetAccountInfo(out AccountInfo emailInfo, SlackAccountInfo info)
        {
            string email = string.Empty;
            string userName = string.Empty;
            string accountId = string.Empty;

            try 
            {
                if (info.user.profile.email != null)
                {
                    email = info.user.profile.email;
                }
                if (info.user.profile.real_name != null)
                {
                    userName = info.user.profile.real_name;
                }
                if (info.user.id != null)
                {
                    accountId = info.user.id;
                }
            }
            catch (Exception ) { }
            
            // When email is empty it takes the real name, e.g. an empty email with name "Ann"
            // yields email "Ann"; if both are empty it stays empty.
            if (string.IsNullOrEmpty(email))
            {
                email = userName;
            }
            emailInfo = new AccountInfo()
            {
                userName = userName,
                email = email,
                id = accountId
            };
        }
    }
}
