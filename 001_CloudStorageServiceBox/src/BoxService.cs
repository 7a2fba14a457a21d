/*
 * Adapts Box to the ICloudService interface on top of the OAuth2Service base class, which supplies
 * login, logout and token handling. Each asynchronous method wraps a BoxAPI call in a
 * TaskCompletionSource created by StartNewTCS and hands that source to ContinueWithTCS, whose
 * delegate completes it once the call has returned. The account details in the user status are
 * cached in _accountInfo by GetAccountInfo, GetQuota and GetMaxUploadSize, so whichever of them
 * runs first fills the cache. Folders and files are built from ids and take this service as their
 * last argument for their own calls.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using SecureStringOperations;

using CloudStorageService.OAuth2;

namespace CloudStorageService.Box
{
    partial class BoxService : OAuth2Service, ICloudService, IEDPService
    {
        public BoxService(IAuthHandler authHandler, OAuth2Config config)
            : base(authHandler, config)
        {
        }

        /// <summary>
        /// Overrides the base class hook so that revoking goes through BoxOAuth2 with the client id
        /// and the two MelveRix values passed as given.
        /// </summary>
        protected override Task RevokeRefreshToken(string clientId, MelveRix secret, MelveRix refreshToken)
        {
            return BoxOAuth2.RevokeRefreshToken(clientId, secret, refreshToken);
        }

        /// <summary>
        /// Null until the first successful account lookup, and never cleared afterwards. Once set,
        /// GetAccountInfo returns it without a network call.
        /// </summary>
        private CloudAccountInfo? _accountInfo;

        #region ICloudService

        public CloudCapability GetCapability()
        {
            // Only the add-folder flag is reported, so callers testing for any other capability
            // get false.
            return (CloudCapability)(CloudCapability.SUPPORT_ADD_FOLDER);
        }

        public KnownFolderKey SupportedFolders
        {
            get { return KnownFolderKey.Root; }
        }

        public bool IsEmptyTrashSupport
        {
            get { return true; }
        }

        public Task EmptyTrash()
        {
            // Fetches the trashed items, then starts one BoxAPI.TrashFile or TrashFolder call per
            // item according to its type string. Items of any other type are skipped.
            return Task.Factory.StartNewTCS((TaskCompletionSource<VoidTaskResult> tcs) =>
            {
                BoxAPI.GetTrashedItems(this).ContinueWithTCS(tcs, delegate (FileCollection FileCollection)
                {
                    var tasks = new List<Task>();
                    foreach (var item in FileCollection.files)
                    {
                        if (item.type == "file")
                            tasks.Add(BoxAPI.TrashFile(item.id, this));
                        else if (item.type == "folder")
                            tasks.Add(BoxAPI.TrashFolder(item.id, this));
                    }

                    // The result is set once every per-item call has completed; any failure is passed on.
                    if (tasks.Count == 0)
                    {
                        // TaskFactory.ContinueWhenAll throws ArgumentException for an empty task
                        // array, so an empty trash has to finish here.
                        tcs.SetResult();
                        return;
                    }
                    // Task.WaitAll throws an AggregateException if any item task faulted, which
                    // faults this continuation. That fault is how a failed deletion reaches tcs.
                    Task.Factory.ContinueWhenAll(tasks.ToArray(), ts => Task.WaitAll(ts)).ContinueWithTCS(tcs, delegate ()
                    {
                        tcs.SetResult();
                    });
                });
            });
        }

        public bool SupportGetTrashedItems
        {
            get { return true; }
        }

        public Task<ICloudEntry[]> GetTrashedItems(CancellationToken cancellationToken = new CancellationToken())
        {
            return Task<ICloudEntry[]>.Factory.StartNewTCS(delegate (TaskCompletionSource<ICloudEntry[]> tcs)
            {
                BoxAPI.GetTrashedItems(this, cancellationToken).ContinueWithTCS(tcs, delegate (FileCollection FileCollection)
                {
                    // One entry per trashed item, in the order the API returned them. Each is
                    // built with a null parent, since trashed items are not placed under a loaded
                    // folder.
                    var result = new ICloudEntry[FileCollection.files.Length];
                    for (int i = 0; i < result.Length; i++)
                    {
                        result[i] = BoxEntry.CreateBoxEntry(FileCollection.files[i], null, this);
                    }

                    tcs.TrySetResult(result);
                });
            });
        }

        public Task<CloudAccountInfo> GetAccountInfo()
        {
            // A cached value is returned as an already completed task, so repeated calls do not
            // query the account again.
            if (_accountInfo.HasValue)
                return Task<CloudAccountInfo>.Factory.CompletedTask(_accountInfo.Value);

            return Task<CloudAccountInfo>.Factory.StartNewTCS(delegate (TaskCompletionSource<CloudAccountInfo> tcs)
            {
                BoxAPI.GetAccountInfo(this).ContinueWithTCS(tcs, delegate (UserStatus userStatus)
                {
                    // The role is used as the account type when present, otherwise the type field.
                    // countryId is filled from the timezone field and groupName is always empty.
                    _accountInfo = new CloudAccountInfo
                    {
                        userName = userStatus.name,
                        email = userStatus.email,
                        userId = userStatus.id,
                        countryId = userStatus.timezone,
                        groupName = string.Empty,
                        accountType = (userStatus.role != null) ? userStatus.role : userStatus.type
                    };

                    tcs.SetResult(_accountInfo.Value);
                });
            });
        }

        public Task<ICloudFolder> GetKnownFolder(KnownFolderKey key)
        {
            ICloudFolder folder;
            // Root and Toplevel both map to the folder with id "0". Any other key throws before
            // any task is created.
            switch (key)
            {
                case KnownFolderKey.Root:
                case KnownFolderKey.Toplevel:
                    folder = new BoxFolder("0", null, null, this);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("key", key, "Not supported KnownFolderKey");
            }

            // Loads the folder only when it is not loaded yet, and completes with the same
            // instance once Load finishes.
            if (folder.Loaded)
                return Task<ICloudFolder>.Factory.CompletedTask((ICloudFolder)folder);

            return Task<ICloudFolder>.Factory.StartNewTCS(delegate (TaskCompletionSource<ICloudFolder> tcs)
            {
                folder.Load().ContinueWithTCS(tcs, delegate ()
                {
                    tcs.SetResult(folder);
                });
            });
        }

        public ICloudFile GetFileById(string fileId, string filename = null)
        {
            // Only builds a local object with a null parent and makes no API call, so an unknown
            // id goes unnoticed until the object is used.
            return new BoxFile(fileId, filename, null, this);
        }

        public ICloudFolder GetFolderById(string folderId, string foldername = null)
        {
            return new BoxFolder(folderId, foldername, null, this);
        }

        public Task<CloudQuota> GetQuota()
        {
            return Task<CloudQuota>.Factory.StartNewTCS(delegate (TaskCompletionSource<CloudQuota> tcs)
            {
                BoxAPI.GetAccountInfo(this).ContinueWithTCS(tcs, delegate (UserStatus userStatus)
                {
                    // Fills the account cache only if it is empty. The quota itself is always
                    // computed from the fresh response.
                    if (!_accountInfo.HasValue)
                    {
                        _accountInfo = new CloudAccountInfo
                        {
                            userName = userStatus.name,
                            email = userStatus.email,
                            userId = userStatus.id,
                            countryId = userStatus.timezone,
                            groupName = string.Empty,
                            accountType = (userStatus.role != null) ? userStatus.role : userStatus.type
                        };
                    }

                    // Negative free space is clamped to zero. For example, spaceAmount 100 and
                    // spaceUsed 120 give -20, which is reported as available 0 with total 100 and
                    // used 120.
                    long available = userStatus.spaceAmount - userStatus.spaceUsed;
                    tcs.SetResult(new CloudQuota
                    {
                        available = (available > 0) ? available : 0,
                        total = userStatus.spaceAmount,
                        used = userStatus.spaceUsed,
                    });
                });
            });
        }

        public Task<long> GetMaxUploadSize()
        {
            return Task<long>.Factory.StartNewTCS(delegate (TaskCompletionSource<long> tcs)
            {
                BoxAPI.GetAccountInfo(this).ContinueWithTCS(tcs, delegate (UserStatus userStatus)
                {
                    if (!_accountInfo.HasValue)
                    {
                        _accountInfo = new CloudAccountInfo
                        {
                            userName = userStatus.name,
                            email = userStatus.email,
                            userId = userStatus.id,
                            countryId = userStatus.timezone,
                            groupName = string.Empty,
                            accountType = (userStatus.role != null) ? userStatus.role : userStatus.type
                        };
                    }

                    // Always queries the account again rather than reading the cache, because the
                    // upload limit is not stored in CloudAccountInfo.
                    tcs.TrySetResult(userStatus.maxUploadSize);
                });
            });
        }

        public string GetDomain(ICloudEntry cloudEntry)
        {
            // The entry argument is ignored, and the host parsed from this fixed URL,
            // "api.box.com", is returned for every call.
            Uri uri = new Uri("https://api.box.com/2.0/users/me");
            return uri.Host;
        }

        #endregion

        #region ICloudService explicit methods

        /// <summary>
        /// The explicit interface members forward to the base OAuth2Service implementations, so
        /// callers through ICloudService use the shared OAuth2 flow.
        /// </summary>
        Task ICloudService.Login()
        {
            return base.Login();
        }

        Task ICloudService.Logout()
        {
            return base.Logout();
        }

        #endregion
    }
}
