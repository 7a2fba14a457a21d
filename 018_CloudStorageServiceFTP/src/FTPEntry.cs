/*
 * Wraps one FTP path as a cloud entry whose display name comes from the last segment of its id, or
 * from a directory listing when built from one. Load fills in the name and modified date later by
 * listing the parent directory through FTPAPI.ListDetails and matching the last path segment.
 * Parent builds a new FTPFolder from the id's prefix on every access. The static factory picks the
 * folder or file subtype from a listing record. Rename, copy, move, delete and restore throw
 * NotSupportedException here unless a subtype overrides them, and a file-name search ends as
 * canceled.
 */
using System;
using System.Threading;

using System.Threading.Tasks;

using System.Runtime.ExceptionServices;


namespace CloudStorageService.FTP
{
    internal class FTPEntry : ICloudEntry, ICloudFolderSearchFiles
    {
        protected const int FTP_MAX_NAME_LENGTH = 255;
        protected readonly FTPService _service;
        /// <summary>
        /// Path relative to the FTP root, where the empty string is the root itself; a trailing
        /// slash is kept as given.
        /// </summary>
        protected string _id;
        protected string _name;
        protected DateTime _modified_date; //not from the clouds
        /// <summary>
        /// Set only by the listing constructor or OnLoad, so an entry built from an id alone
        /// reports false until Load succeeds.
        /// </summary>
        protected bool _loaded;


        #region Construct

        public FTPEntry(string id, FTPService service)
        {
            _id = id;
            _service = service;

            // Trailing slashes are stripped only for naming: "docs/sub/" yields "sub",
            // "report.txt" with no slash yields itself, and "" or "/" yields an empty name.
            id = id.TrimEnd('/');
            var index = id.LastIndexOf('/');
            if (index == -1)
            {
                _name = id;
            }
            else
            {
                _name = id.Substring(index + 1);
            }
            
        }
        
        /// <summary>
        /// Takes the name and date straight from the listing record, replacing the name derived
        /// from the id, and counts as already loaded.
        /// </summary>
        public FTPEntry(FTPFileInfo fileInfo, FTPService service) : this(fileInfo.Id, service)
        {
            _name = fileInfo.Name;
            _modified_date = fileInfo.ModifiedDate;
            _loaded = true;
        }

        //create Correct entry types
        public static FTPEntry CreateFTPEntry(FTPFileInfo fileInfo, FTPService service)
        {
            if (fileInfo.IsDir)
            {
                return new FTPFolder(fileInfo, service);
            }
            else
            {
                return new FTPFile(fileInfo, service);
            }
        }



        
        #endregion


        #region ICloudEntry Members
        public string Id
        {
            get { return _id; }
        }

        public bool Loaded
        {
            get { return _loaded; }
        }
        
        public string Name
        {
            get { return _name; }
        }

        public ICloudFolder Parent
        {
            get 
            {
                // The root has no parent; for "a/b/c" the parent id becomes "a/b", and for "c" it
                // becomes the root "".
                if (_id == string.Empty) return null;
                if (_id.Contains("/"))
                {
                    return new FTPFolder(_id.Substring(0, _id.LastIndexOf('/')), _service);
                }
                else //parent is root
                {
                    return new FTPFolder(string.Empty, _service);
                }   
            }
        }
        /// <summary>
        /// No separate creation time is kept, so this reports the same value as ModifiedDate.
        /// </summary>
        public DateTime CreateDate
        {
            get { return _modified_date; }
        }
        public DateTime ModifiedDate
        {
            get { return _modified_date; }
        }

	
            

        /// <summary>
        /// Subtypes override this to keep extra fields such as size, which this base version
        /// ignores.
        /// </summary>
        protected virtual void OnLoad(string name, DateTime modifiedDate, long size)
        {
            _name = name;
            _modified_date = modifiedDate;
            _loaded = true;
        }
        public Task Load()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                string parentId;
                string fileName;
                var trimmedId = _id.TrimEnd('/');
                // Root ids ("" or "/") are never looked up; they count as loaded with whatever
                // name and date they already hold.
                if (trimmedId.Length == 0)
                {
                    //root item
                    this.OnLoad(_name, _modified_date, 0);
                    tcs.TrySetResult();
                    return;
                }
                var index = trimmedId.LastIndexOf('/');
                // For "a/b/c.txt" the listed parent is "a/b" and the name sought is "c.txt"; for a
                // single segment such as "c.txt" the root is listed.
                parentId = index == -1 ? string.Empty : trimmedId.Substring(0, index);
                fileName = trimmedId.Substring(index + 1);
                bool isFileExists = false;

                FTPAPI.ListDetails(parentId, _service).ContinueWithTCS(tcs, list =>
                {
                    // Names are compared exactly and case-sensitively, and the first match ends
                    // the scan.
                    foreach (var fi in list)
                    {
                        var name = fi.Name;
                        var size = fi.Size;
                        var modifiedDate = fi.ModifiedDate;
                        // Only an item whose listed name equals fileName is taken.
                        if (fileName == name)
                        {
                            isFileExists = true;
                            this.OnLoad(name, modifiedDate, size);

                            tcs.TrySetResult();
                            return;
                        }
                    }
                    // Reaching here without a match faults the task with
                    // CloudFileNotFoundException naming the missing segment.
                    if (!isFileExists)
                    {
                        tcs.TrySetException(new CloudFileNotFoundException(fileName));
                    }

                    return;
                });



            });
        }

        /// <summary>
        /// Base entries advertise only loading; subtypes can widen this when they override the
        /// throwing members below.
        /// </summary>
        public virtual EntryCapability Capability
        {
            get
            {
                return EntryCapability.Load;
            }
        }
        public virtual SearchCapability SearchCapability
        {
            get
            {
                return SearchCapability.FileName;
            }
        }
	
        /// <summary>
        /// Each of these virtual stubs throws synchronously, before any task exists, so callers see
        /// the exception at the call site rather than on await.
        /// </summary>
        public virtual Task<ICloudEntry> Rename(string name)
        {
            throw new System.NotSupportedException();
        }
        public virtual Task<ICloudEntry> Copy(string destFolderId)
        {
            throw new System.NotSupportedException();
        }
        public virtual Task<ICloudEntry> Copy(string destFolderId, string name)
        {
            throw new System.NotSupportedException();
        }
        public virtual Task<ICloudEntry> Move(ICloudFolder folder)
        {
            throw new System.NotSupportedException();
        }
        public virtual Task<ICloudEntry> Copy(ICloudFolder folder)
        {
            throw new System.NotSupportedException();
        }
        public virtual Task<ICloudEntry> Move(ICloudFolder folder, string name)
        {
            throw new System.NotSupportedException();
        }
        public virtual Task<ICloudEntry> Copy(ICloudFolder folder, string name)
        {
            throw new System.NotSupportedException();
        }
        public virtual Task Delete(CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new System.NotSupportedException();
        }
        public virtual Task MoveToRecycleBin(IntPtr owner, CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new System.NotSupportedException();
        }
        public virtual Task<ICloudEntry> Restore()
        {
            throw new System.NotSupportedException();
        }
        /// <summary>
        /// Hands link creation to FTPAPI using the raw id, trailing slash included.
        /// </summary>
        public Task<Uri> GetSharedLink()
        {
            return FTPAPI.GetShareLink(_id, _service);
        }
        public Task TrashDelete(CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new NotSupportedException();
        }

        #endregion



        #region ICloudFolderSearchFiles

        Task<ICloudEntry[]> ICloudFolderSearchFiles.SearchFiles(string name, SearchOptions searchOptions, Action<ICloudEntry[]> enumCloudEntryVirtualizationAction, CancellationToken cancellationToken)
        {
            return Task<ICloudEntry[]>.Factory.StartNewTCS(tcs =>
            {
               
                // No query is run; the returned task is canceled, and the virtualization callback
                // is not invoked.
                tcs.TrySetCanceled();
            });
        }

        #endregion
    }

}
