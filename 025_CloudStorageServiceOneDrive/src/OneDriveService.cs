using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using CloudStorageService.Common;
using CloudStorageService.OAuth2;


namespace CloudStorageService.OneDrive
{
    /// <summary>
    /// The "open" class of the OneDriveclient
    /// </summary>
    internal class OneDriveService : OAuth2Service, ICloudService, IEDPService
    {

        public OneDriveService(IAuthHandler handler, OAuth2Config config)
            : base(handler, config)
        {
        }

        #region Methos for setting/geting the cloud service information

        private string _driveType;
        /// <summary>
        /// A running OneDrive instance has a pointer to the DriveType
        /// </summary>
        public string DriveType
        {
            get
            {
                if (string.IsNullOrEmpty(_driveType))
                {
                    // One blocking request fills the drive type, drive id and user id together. A
                    // value the service returned as null is stored empty, so this getter fetches
                    // again on every read.
                    SetDriveInformation();
                }
                return _driveType;
            }
        }

        private string _driveId;
        /// <summary>
        /// A running OneDrive instance has a pointer to the DriveId
        /// </summary>
        public string DriveId
        {
            get
            {
                if (string.IsNullOrEmpty(_driveId))
                {
                    SetDriveInformation();
                }
                return _driveId;
            }
        }

        private string _userId;
        /// <summary>
        /// A running OneDrive instance has a pointer to the UserId
        /// </summary>
        public string UserId
        {
            get
            {
                if (string.IsNullOrEmpty(_userId))
                {
                    SetDriveInformation();
                }
                return _userId;
            }
        }

        private string _rootId;
        /// <summary>
        /// A running OneDrive instance has a pointer to the base/root folder (Id)
        /// </summary>
        public string RootId
        {
            get
            {
                if (string.IsNullOrEmpty(_rootId))
                {
                    // This blocks the caller until the root item arrives. A failure surfaces here
                    // as an AggregateException. GetKnownFolder for Root or Shared2Me fills this
                    // field too, without the extra request.
                    _rootId = OneDriveAPI.Root(this).Result.id;
                }
                return _rootId;
            }
        }

        #endregion Methos for setting/geting the cloud service information

        #region ICloudService members

        public CloudCapability GetCapability()
        {
            return CloudCapability.Seek;
        }

        /// <summary>
        /// Supported known folders
        /// </summary>
        public KnownFolderKey SupportedFolders
        {
            get { return KnownFolderKey.Root | KnownFolderKey.Photos | KnownFolderKey.Shared2Me | KnownFolderKey.MyDocuments | KnownFolderKey.Music | KnownFolderKey.CameraRoll; }
        }

        /// <summary>
        /// Returns whether the service support empty trash feature
        /// </summary>
        public bool IsEmptyTrashSupport
        {
            get { return false; }
        }

        /// <summary>
        /// Emptying the trash is not supported by this service
        /// </summary>
        /// <returns></returns>
        public Task EmptyTrash()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns wether the service support get trashed items feature
        /// </summary>
        public bool SupportGetTrashedItems
        {
            get { return false; }
        }

        /// <summary>
        /// Getting the list of trashed files is not supported by this service.
        /// </summary>
        /// <param name="cancellationToken">Task cancellations token.</param>
        /// <returns></returns>
        public Task<ICloudEntry[]> GetTrashedItems(CancellationToken cancellationToken = default)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Get the Account information for the authenticated user
        /// </summary>
        /// <returns></returns>
        public Task<CloudAccountInfo> GetAccountInfo()
        {
            // Besides the account details, this caches the user, drive type and drive id, so later
            // property reads skip the network. The continuation runs even if the request failed.
            // task.Result then rethrows, and the returned task faults with the error wrapped.
            return OneDriveAPI.Drive(this).ContinueWith(task =>
            {
                Drive drive = task.Result;
                User user = drive.owner.user;
                _userId = user.id ?? string.Empty;
                _driveType = drive.driveType ?? string.Empty;
                _driveId = drive.id ?? string.Empty;

                return new CloudAccountInfo
                {
                    userName = user.displayName,
                    email = user.email ?? string.Empty,
                    countryId = string.Empty,
                    groupName = string.Empty,
                    userId = user.id,
                    accountType = string.Empty
                };
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        /// <summary>
        /// Get a special folder that does not have a Id yet
        /// </summary>
        /// <returns></returns>
        public Task<ICloudFolder> GetKnownFolder(KnownFolderKey key)
        {
            Task<Item> itemTask;
            // This switch runs before any task is created, so an unsupported key throws straight
            // to the caller instead of returning a faulted task. Nil and Shared2Me both resolve
            // through the root item.
            switch (key)
            {
                case KnownFolderKey.Nil:
                case KnownFolderKey.Root:
                case KnownFolderKey.Shared2Me:
                    itemTask = OneDriveAPI.Root(this);
                    break;

                case KnownFolderKey.MyDocuments:
                    itemTask = OneDriveAPI.MyDocuments(this);
                    break;

                case KnownFolderKey.Photos:
                    itemTask = OneDriveAPI.MyPhotos(this);
                    break;

                case KnownFolderKey.CameraRoll:
                    itemTask = OneDriveAPI.CameraRoll(this);
                    break;

                case KnownFolderKey.Music:
                    itemTask = OneDriveAPI.MyMusic(this);
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(key), key, @"Not supported KnownFolderKey");
            }

            return Task<ICloudFolder>.Factory.StartNewTCS(tcs =>
            {
                itemTask.ContinueWith(task1 =>
                {
                    switch (task1.Status)
                    {
                        case TaskStatus.RanToCompletion:
                            // Only Root and Shared2Me cache the root id. Nil fetches the same item
                            // but leaves the cache alone.
                            if (key == KnownFolderKey.Root || key == KnownFolderKey.Shared2Me)
                            {
                                _rootId = task1.Result.id;
                            }
                            if (key == KnownFolderKey.Shared2Me)
                            {
                                // Shared-with-me has no item of its own. Its id is built from the
                                // root id plus the CLDID_SHARED2MEFOLDER marker, with the fixed
                                // display name and no parent.
                                tcs.TrySetResult(new OneDriveShared2MeFolder(_rootId + "<" + Utils.CLDID_SHARED2MEFOLDER, OneDriveAPI.SHARED2MEFOLDERNAME, null, this));
                            }
                            else
                            {
                                tcs.TrySetResult(new OneDriveFolder(task1.Result, null, this));
                            }
                            break;

                        case TaskStatus.Faulted:
                            // A not-modified reply counts as success and yields a folder built
                            // from a null item.
                            if (task1.Exception.InnerException is CloudNotModifiedException)
                            {
                                Item item = null;
                                tcs.TrySetResult(new OneDriveFolder(item, null, this));
                            }
                            else
                            {
                                // Passing InnerExceptions gives callers the original errors rather
                                // than a nested AggregateException.
                                tcs.TrySetException(task1.Exception.InnerExceptions);
                            }
                            break;

                        case TaskStatus.Canceled:
                            tcs.TrySetCanceled();
                            break;
                    }
                }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
            });
        }

        /// <summary>
        /// Gets an CloudItem by its ID. 
        /// Be aware that this method is a lazy loading method and do not validate the existence of the item.
        /// </summary>
        /// <param name="fileId">The file identifier.</param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public ICloudFile GetFileById(string fileId, string filename = null)
        {
            // No request is made here. Only an id that splits into exactly two parts, with the
            // shared-item marker second, becomes a shared file. Every other shape becomes a plain
            // file. A null id throws.
            string[] split = fileId.Split(Utils.SPLITTERCHAR);

            if (split.Length == 2 && split[1] == Utils.CLDID_SHAREDITEM)
            {
                return new OneDriveSharedFile(fileId, filename, null, this);
            }
            else
            {
                return new OneDriveFile(fileId, filename, null, this);
            }
        }
        /// <summary>
        /// Gets an CloudItem by its ID. 
        /// Be aware that this method is a lazy loading method and do not validate the existence of the item.
        /// </summary>
        /// <param name="folderId">The folder identifier.</param>
        /// <param name="foldername"></param>
        /// <returns></returns>
        public ICloudFolder GetFolderById(string folderId, string foldername = null)
        {
            string[] split = folderId.Split(Utils.SPLITTERCHAR);

            // As with files, a two-part id whose second part is a known marker picks the shared
            // type. For the shared-with-me folder the given name is ignored in favour of the fixed
            // one.
            if (split.Length == 2)
            {
                if (split[1] == Utils.CLDID_SHAREDITEM)
                {
                    return new OneDriveSharedFolder(folderId, foldername, null, this);
                }
                if (split[1] == Utils.CLDID_SHARED2MEFOLDER)
                {
                    return new OneDriveShared2MeFolder(folderId, OneDriveAPI.SHARED2MEFOLDERNAME, null, this);
                }
            }

            return new OneDriveFolder(folderId, foldername, null, this);
        }

        /// <summary>
        /// Get the associated abour the CloudAccount
        /// </summary>
        /// <returns></returns>
        public Task<CloudQuota> GetQuota()
        {
            return Task<CloudQuota>.Factory.StartNewTCS(tcs =>
            {
                OneDriveAPI.Quota(this).ContinueWithTCS(tcs, quota =>
               {
                   tcs.TrySetResult(new CloudQuota
                   {
                       available = quota.remaining,
                       total = quota.total,
                       used = quota.used
                   });
               });
            });
        }

        /// <summary>
        /// The maximum upload size
        /// </summary>
        public Task<long> GetMaxUploadSize()
        {
            // 250 × 1024³ = 268,435,456,000 bytes. The L suffix keeps the product in long, since
            // it overflows int.
            return Task<long>.Factory.CompletedTask(250L * 1024 * 1024 * 1024);
        }


        public string GetDomain(ICloudEntry cloudEntry)
        {
            // Every entry returns the same host, graph.microsoft.com, and the argument is not
            // used.
            return new Uri("https://graph.microsoft.com/v1.0/me").Host;
        }

        #endregion ICloudService members

        #region Protected methods

        protected override string GetExtraAuthParam()
        {
            // Appended to the sign-in request so the user is asked to pick an account rather than
            // the current one being reused silently.
            return "&prompt=select_account";
        }



        #endregion Protected methods

        #region Private methods

        private void SetDriveInformation()
        {
            // This blocks until the drive request finishes and throws AggregateException if it
            // fails.
            Drive drive = OneDriveAPI.Drive(this).Result;
            _driveType = drive.driveType ?? string.Empty;
            _driveId = drive.id ?? string.Empty;
            _userId = drive.owner.user.id ?? string.Empty;
        }

        #endregion Private methods

        #region ICloudService Proxy

        // explicit interface implementation
        // To invoke virtual member from interface it have to be proxy called explicitly like below:
        // (OneDriveService.Login()) or ICloudService.Login()

        Task ICloudService.Login()
        {
            // The explicit interface member forwards to the base sign-in, so calls through
            // ICloudService reach the OAuth2 flow.
            return base.Login();
        }

        Task ICloudService.Logout()
        {
            return base.Logout();
        }

        #endregion ICloudService Proxy
    }
}
