/*
 * Implements the Google Drive cloud service on top of the shared OAuth2Service. Folder and file
 * objects are created from id strings, and an optional suffix after '<' selects the class to
 * build. Known folders resolve the root id first. Account info, quota and maximum upload size come
 * from GoogleDriveAPI calls, and their results are mapped into the library's types inside task
 * completion sources. The root id is cached in _rootId, which GetKnownFolder sets and RootId fills
 * lazily.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Threading;
using CloudStorageService.OAuth2;
using SecureStringOperations;

namespace CloudStorageService.GoogleDrive
{
    class GoogleDriveService : OAuth2Service, ICloudService, IEDPService
    {
        /// <summary>
        /// Holds the cached root folder id; null or empty means it hasn't been fetched yet.
        /// </summary>
        private string _rootId = null;

        public GoogleDriveService(IAuthHandler authHandler, OAuth2Config config) : base(authHandler, config)
        {

        }

        public string RootId
        {
            get
            {
                // On first access this blocks on GetRootFolderId through .Result.
                if (String.IsNullOrEmpty(_rootId))
                {
                    _rootId = GoogleDriveAPI.GetRootFolderId(this).Result;
                }
                return _rootId;
            }
        }

        /// <summary>
        /// Only the refresh token is passed on; the client id and secret are not used for this
        /// revocation.
        /// </summary>
        protected override Task RevokeRefreshToken(string clientId, MelveRix secret, MelveRix refreshToken)
        {
            return GoogleDriveOAuth2.RevokeRefreshToken(refreshToken);
        }

        public CloudCapability GetCapability()
        {
            // Reports only the shared-to-me file and folder capabilities.
            return CloudCapability.Shared2MeFile | CloudCapability.Shared2MeFolder;
        }

        public CloudStorageService.KnownFolderKey SupportedFolders
        {
            get { return KnownFolderKey.Default | KnownFolderKey.Shared2MeFolder; }
        }

        public bool IsEmptyTrashSupport
        {
            get { return true; }
        }

        public Task EmptyTrash()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                GoogleDriveAPI.EmptyTrash(this).ContinueWithTCS(tcs, () =>
                {
                    tcs.TrySetResult();
                });
            });
        }

        public bool SupportGetTrashedItems
        {
            get { return false; }
        }

        /// <summary>
        /// SupportGetTrashedItems is false, and this method always throws NotSupportedException.
        /// </summary>
        public Task<ICloudEntry[]> GetTrashedItems(CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new NotSupportedException();
        }

        public Task<CloudAccountInfo> GetAccountInfo()
        {
            return Task<CloudAccountInfo>.Factory.StartNewTCS(tcs =>
            {
                GoogleDriveAPI.GetUser(this).ContinueWithTCS(tcs, (userInfo) =>
                {
                    tcs.SetResult(new CloudAccountInfo
                    {
                        userName = userInfo.name,
                        email = userInfo.email,
                        countryId = userInfo.locale,
                        groupName = string.Empty,
                        accountType = string.Empty,
                        userId = userInfo.sub
                    });
                });
            });
        }

        public Task<ICloudFolder> GetKnownFolder(KnownFolderKey key)
        {
            // KnownFolderKey.None is treated as Default.
            if (key == KnownFolderKey.None)
            {
                key = KnownFolderKey.Default;
            }
            return Task<ICloudFolder>.Factory.StartNewTCS(tcs =>
            {
                GoogleDriveAPI.GetRootFolderId(this).ContinueWithTCS(tcs, (rootId) =>
                {
                    // Every call overwrites the cached root id with the freshly fetched one.
                    _rootId = rootId;
                    // The shared-to-me folder is built straight from the root id, without fetching
                    // its metadata.
                    if (key == KnownFolderKey.Shared2MeFolder)
                    {
                        tcs.SetResult(new GoogleDriveShared2MeFolder(rootId + "<" + Utils.CLDID_SHARED2MEFOLDER, GoogleDriveAPI.SHARED2MEFOLDERNAME, null, this));
                    }
                    else
                    {
                        GoogleDriveAPI.Get(rootId, null, this).ContinueWith(task =>
                        {
                            switch (task.Status)
                            {
                                case TaskStatus.RanToCompletion:
                                    File item = task.Result;
                                    tcs.SetResult(new GoogleDriveFolder(item, null, this, key));
                                    break;
                                case TaskStatus.Faulted:
                                    // A not-modified reply still yields a folder, built from a
                                    // null File.
                                    if (task.Exception.InnerException is CloudNotModifiedException)
                                    {
                                        File emptyItem = null;
                                        tcs.SetResult(new GoogleDriveFolder(emptyItem, null, this, key));
                                    }
                                    else
                                    {
                                        tcs.TrySetException(task.Exception.InnerExceptions);
                                    }
                                    break;
                                case TaskStatus.Canceled:
                                    tcs.TrySetCanceled();
                                    break;
                            }
                        }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
                    }
                });
            });
        }

        public ICloudFile GetFileById(string fileId, string filename = null)
        {
            // For example, "abc<X", where X equals Utils.CLDID_SHAREDITEM, gives a shared file. A
            // plain "abc" or any other suffix gives a normal file. The full id, suffix included,
            // is passed to the constructor.
            var arr = fileId.Split(new char[] { '<' });
            if (arr.Length == 2 && arr[1] == Utils.CLDID_SHAREDITEM)
            {
                return new GoogleDriveSharedFile(fileId, filename, null, this);
            }
            else
            {
                return new GoogleDriveFile(fileId, filename, null, this);
            }
        }

        public ICloudFolder GetFolderById(string folderId, string foldername = null)
        {
            var arr = folderId.Split(new char[] { '<' });
            // Exactly one '<' followed by a known marker selects a shared folder or the
            // shared-to-me folder. Anything else, including more than one '<', falls back to an
            // ordinary folder. The shared-to-me folder ignores foldername and uses the fixed name.
            if (arr.Length == 2)
            {
                if (arr[1] == Utils.CLDID_SHAREDITEM)
                {
                    return new GoogleDriveSharedFolder(folderId, foldername, null, this);
                }
                else if (arr[1] == Utils.CLDID_SHARED2MEFOLDER)
                {
                    return new GoogleDriveShared2MeFolder(folderId, GoogleDriveAPI.SHARED2MEFOLDERNAME, null, this);
                }
            }
            return new GoogleDriveFolder(folderId, foldername, null, this);
        }

        public Task<CloudQuota> GetQuota()
        {
            return Task<CloudQuota>.Factory.StartNewTCS(tcs =>
            {
                GoogleDriveAPI.GetAbout(this).ContinueWithTCS(tcs, (about) =>
                {
                    long? total = null;
                    long available = 0;
                    // Examples: limit 100 with usage 30 gives total 100, used 30 and available 70.
                    // Limit 100 with usage 120 gives total 100, used 100 and available 0. A limit
                    // of 0 or less leaves total null and available 0, while used keeps the raw
                    // usage.
                    if (about.storageQuota.limit > 0)
                    {
                        total = about.storageQuota.limit;
                        if (about.storageQuota.usage <= about.storageQuota.limit)
                        {
                            available = about.storageQuota.limit - about.storageQuota.usage;
                        }
                        else
                        {
                            available = 0;
                            about.storageQuota.usage = about.storageQuota.limit;
                        }
                    }

                    tcs.SetResult(new CloudQuota
                    {
                        total = total,
                        used = about.storageQuota.usage,
                        available = available
                    });
                });
            });
        }

        public Task<long> GetMaxUploadSize()
        {
            return Task<long>.Factory.StartNewTCS(tcs =>
            {
                GoogleDriveAPI.GetAbout(this).ContinueWithTCS(tcs, (about) =>
                {
                    tcs.SetResult(about.maxUploadSize);
                });
            });
        }

        protected override string GetExtraAuthParam()
        {
            // access_type=offline asks for a refresh token, and approval_prompt=force shows the
            // consent screen on every login.
            return "&access_type=offline&approval_prompt=force";
        }

        public string GetDomain(ICloudEntry cloudEntry)
        {
            // Returns the host of the fixed upload URL whatever the entry is.
            return new Uri("https://www.googleapis.com/upload/drive/v3/files").Host;
        }

        /// <summary>
        /// These explicit interface implementations route to OAuth2Service's login and logout.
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
