/*
 * Adapts Microsoft Graph access to Teams and their drives to the ICloudService contract, with
 * sign-in inherited from OAuth2Service. Folder lookups parse a composite id to pick a team,
 * channel or item folder, and otherwise fall back to a root folder that lists teams. Account info
 * and quota are built asynchronously from TeamsSharePointAPI calls, and each result is delivered
 * through the task-completion object created by StartNewTCS. Quota first fetches the joined teams,
 * then requests drive info for each team and sums the results. Trash operations are reported as
 * unsupported.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService.TeamsSharePoint
{
    public class TeamsSharePointService : OAuth2.OAuth2Service, ICloudService, IEDPService
    {
        /// <summary>
        /// Sent as the OAuth resource parameter in GetExtraAuthParam, so the issued token targets
        /// Graph.
        /// </summary>
        private const string DEFAULT_RESOUCE = @"https://graph.microsoft.com/"; 
        public TeamsSharePointService(IAuthHandler handler, OAuth2.OAuth2Config config) : base(handler, config)
        {
        }

        /// <summary>
        /// Reports the enum's default value, yet GetKnownFolder still accepts Root and
        /// ComputerDevicesDrives.
        /// </summary>
        public KnownFolderKey SupportedFolders => default(KnownFolderKey);

        public bool IsEmptyTrashSupport => false;

        /// <summary>
        /// Always throws; callers are expected to check IsEmptyTrashSupport, which is false, before
        /// calling.
        /// </summary>
        public Task EmptyTrash()
        {
            throw new NotSupportedException();
        }

        public bool SupportGetTrashedItems => false;

        /// <summary>
        /// Always throws; SupportGetTrashedItems is false, so callers should not reach this.
        /// </summary>
        public Task<ICloudEntry[]> GetTrashedItems(CancellationToken cancellationToken = new CancellationToken())
        {
            throw new NotSupportedException();
        }

        public Task<CloudAccountInfo> GetAccountInfo()
        {
            return Task<CloudAccountInfo>.Factory.StartNewTCS<CloudAccountInfo>(tcs => {
                TeamsSharePointAPI.GetUserInfo(this).ContinueWithTCS(tcs, userInfo => {
                    // userName is the surname followed by the given name with a space between
                    // them; fields Graph user info does not supply here are set to empty strings
                    // rather than null.
                    var cloudAccountInfo = new CloudAccountInfo
                    {
                        userId = userInfo.id,
                        userName = userInfo.surname + " " + userInfo.givenName,
                        displayName = userInfo.displayName,
                        email = userInfo.mail,
                        accountType = string.Empty,
                        countryId = string.Empty,
                        groupName = string.Empty,
                    };
                    tcs.TrySetResult(cloudAccountInfo);
                });
            });
        }

        public CloudCapability GetCapability()
        {
            return CloudCapability.Share |
                            CloudCapability.CreateNewFolder;
        }

        public ICloudFile GetFileById(string fileId, string filename)
        {
            // Created with a null parent; only the id and name are known at this point.
            return new TeamsSharePointFile(fileId, filename, null, this);
        }

        public ICloudFolder GetFolderById(string folderId, string foldername)
        {
            // Composite ids have four '<'-separated parts, and the last names the kind:
            // "a<b<c<channel" yields a channel folder. A null folderId throws here.
            var ids = folderId.Split('<');
            if(ids.Length == 4)
            {
                if (ids[3] == "team")
                {
                    return new TeamsSharePointTeamFolder(folderId, foldername, null, this);
                }
                else if (ids[3] == "channel")
                {
                    return new TeamsSharePointChannelFolder(folderId, foldername, null, this);
                }
                else if (ids[3] == "item")
                {
                    return new TeamsSharePointFolder(folderId, foldername, null, this);
                }
            }
            // Any other segment count or unknown kind lands on the teams root, so a malformed id
            // silently resolves to the top level.
            return new TeamsSharePointTeamRootFolder("teams", "teams", null, this);

        }

        public Task<ICloudFolder> GetKnownFolder(KnownFolderKey key)
        {
            switch(key)
            {
                case KnownFolderKey.Root:
                case KnownFolderKey.ComputerDevicesDrives:
                    // Both keys map to the same teams root; every other key throws below.
                    return Task<ICloudFolder>.Factory.CompletedTask((ICloudFolder)(new TeamsSharePointTeamRootFolder("teams", "teams", null, this)));
                default:
                    throw new ArgumentOutOfRangeException(nameof(key), key, "Not supported KnownFolderKey");
                    
            }
        }

        public Task<long> GetMaxUploadSize()
        {
            // 250 GiB: 250 × 1,073,741,824 = 268,435,456,000 bytes.
            return Task<long>.Factory.CompletedTask<long>(250L * (1024L * 1024L * 1024L));
        }

        public Task<CloudQuota> GetQuota()
        {
            return Task<CloudQuota>.Factory.StartNewTCS<CloudQuota>(tcs => {
                TeamsSharePointAPI.GetJoinedTeams(this).ContinueWithTCS(tcs, teams => {
                    // These totals are captured by the continuation below and accumulated there
                    // after all drive requests finish.
                    long total = 0, available = 0, used = 0;
                    if (teams != null && teams.teams != null)
                    {
                        var tasklist = new List<Task<DriveInfo>>();
                        for (int i = 0; i < teams.teams.Length; ++i)
                        {
                            var t = teams.teams[i];
                            // One drive-info request per team, all started before any is awaited.
                            tasklist.Add(TeamsSharePointAPI.GetTeamDriveInfo(t.id, this));
                        }
                        if (tasklist.Count > 0)
                        {
                            // Runs once every drive task has ended, whatever its outcome.
                            Task.Factory.ContinueWhenAllTCSTask(tasklist.ToArray(), tcs, tasks =>
                            {
                                foreach (Task<DriveInfo> t in tasks)
                                {
                                    switch (t.Status)
                                    {
                                        // Only completed tasks add to the sums, so a team whose
                                        // request faulted or was canceled contributes nothing and
                                        // the quota is a partial total.
                                        case TaskStatus.RanToCompletion:
                                            total += t.Result.quota.total;
                                            available += t.Result.quota.remaining;
                                            used += t.Result.quota.used;
                                            break;
                                        case TaskStatus.Faulted:
                                            var aggrEx = t.Exception.InnerExceptions;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                var cloudQuota = new CloudQuota
                                {
                                    total = total,
                                    available = available,
                                    used = used
                                };
                                tcs.TrySetResult(cloudQuota);
                            });
                        } else
                        {
                            // Teams list present but empty: all three quota values are zero.
                            var cloudQuota = new CloudQuota
                            {
                                total = total,
                                available = available,
                                used = used
                            };
                            tcs.TrySetResult(cloudQuota);
                        }
                    } else
                    {
                        // No teams data at all also yields a zero quota instead of an error.
                        var cloudQuota = new CloudQuota
                        {
                            total = total,
                            available = available,
                            used = used
                        };
                        tcs.TrySetResult(cloudQuota);
                    }
                });
            });
        }

        protected override string GetExtraAuthParam()
        {
            // The resource value is URL-escaped; prompt=select_account makes the sign-in page
            // offer an account choice instead of reusing the current session.
            return "&resource=" + Uri.EscapeDataString(DEFAULT_RESOUCE) + "&prompt=select_account";
        }

        public string GetDomain(ICloudEntry cloudEntry)
        {
            // Ignores the entry and always returns the host "graph.microsoft.com".
            return new Uri("https://graph.microsoft.com/v1.0").Host;
        }

        /// <summary>
        /// Explicit interface implementations forward straight to the OAuth2 base login and logout.
        /// </summary>
        Task ICloudService.Login()
        {
            return base.Login();
        }

        Task ICloudService.Logout()
        {
            return base.Logout();
        }
    }
}
