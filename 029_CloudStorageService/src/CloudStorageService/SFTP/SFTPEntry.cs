/*
 * Treats a remote SFTP path as a cloud entry whose id is its slash-separated path from the home
 * folder, with "" as the root. An entry is built either from a bare id, which gives only a name
 * until Load runs, or from listing data through CreateSFTPEntry, which picks folder or file and
 * marks it loaded. Load fetches the entry through SFTPAPI and hands its fields to the overridable
 * OnLoad. Editing operations throw NotSupportedException here, and the two-argument Move and Copy
 * forward to the cancellable overloads that derived types can override.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService.Utility;

namespace CloudStorageService.SFTP
{
	internal class SFTPEntry : ICloudEntry, ILazyCloudIO
	{
		protected const int FTP_MAX_NAME_LENGTH = 255;

		protected readonly SFTPService _service;
		protected string _id;

		/// <summary>
		/// The id of a child of the folder with this id: the root (the home folder, id "") takes the
		/// bare name, as CreateFileWriteStream builds it there.
		/// </summary>
		protected static string ChildId(string folderId, string name)
		{
			return folderId.Length == 0 ? name : folderId + "/" + name;
		}
		protected string _name;
		protected DateTime _modified_date;

		/// <summary>
		/// Stays false until the listing constructor or OnLoad fills in the name and date.
		/// </summary>
		protected bool _loaded = false;

		public SFTPEntry(string id, SFTPService service)
		{
			_id = id;
			_service = service;

			// The name is the last path segment after dropping trailing slashes, so "a/b/" gives
			// "b" and the root "" gives ""; _id keeps the slashes.
			id = id.TrimEnd('/');
			int index = id.LastIndexOf('/');
			if (index == -1) _name = id;
			else _name = id.Substring(index + 1);
		}

		public SFTPEntry(SFTPFileInfo fileInfo, SFTPService service) : this(fileInfo.Id, service)
		{
			// The listing's own name replaces the one parsed from the path.
			_name = fileInfo.Name;
			_modified_date = fileInfo.ModifiedDate;
			_loaded = true;
		}

		public static SFTPEntry CreateSFTPEntry(SFTPFileInfo fileInfo, SFTPService service)
		{
			if (fileInfo.IsDir)
			{
				return new SFTPFolder(fileInfo, service);
			}
			else
			{
				return new SFTPFile(fileInfo, service);
			}
		}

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
				// "a/b/c" gives folder "a/b", a top-level "c" gives the root "", and the root
				// itself has no parent.
				if (_id == string.Empty) return null;
				else if (_id.Contains("/")) return new SFTPFolder(_id.Substring(0, _id.LastIndexOf('/')), _service);
				else return new SFTPFolder(string.Empty, _service);
			}
		}

		public DateTime CreateDate
		{
			// Only a modification time is kept, so it also serves as the creation date.
			get { return _modified_date; }
		}

		public DateTime ModifiedDate
		{
			get { return _modified_date; }
		}

		/// <summary>
		/// The base ignores size, and derived entries can override this to keep it.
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
				// LoadOne fetches this id's details, and the task completes only after OnLoad has
				// stored them.
				SFTPAPI.LoadOne(_id, _service).ContinueWithTCS(tcs, file =>
				{
					OnLoad(file.Name, file.ModifiedDate, file.Size);
					tcs.TrySetResult();
				});
			});
		}

		public virtual EntryCapability Capability
		{
			get { return EntryCapability.AnonymousSharedLink; }
		}

		public virtual Task<ICloudEntry> Rename(string name)
		{
			throw new NotSupportedException();
		}

		public virtual Task<ICloudEntry> Move(ICloudFolder folder)
		{
			throw new NotSupportedException();
		}

		public virtual Task<ICloudEntry> Copy(ICloudFolder folder)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The files do this in the form that takes a cancellation token.
		/// </summary>
		public virtual Task<ICloudEntry> Move(ICloudFolder folder, string name)
		{
			return Move(folder, name, CancellationToken.None);
		}

		public virtual Task<ICloudEntry> Copy(ICloudFolder folder, string name)
		{
			return Copy(folder, name, CancellationToken.None);
		}

		public virtual Task Delete(CancellationToken cancellationToken = default(CancellationToken))
		{
			throw new NotSupportedException();
		}

		public virtual Task MoveToRecycleBin(IntPtr owner, CancellationToken cancellationToken = default(CancellationToken))
		{
			throw new NotSupportedException();
		}

		public virtual Task<ICloudEntry> Restore()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Not virtual, like TrashDelete, so no derived entry can override these two.
		/// </summary>
		public Task<Uri> GetSharedLink()
		{
			throw new NotSupportedException();
		}

		public Task TrashDelete(CancellationToken cancellationToken = default(CancellationToken))
		{
			throw new NotSupportedException();
		}

		public virtual Task<ICloudEntry> Move(ICloudFolder folder, string name, CancellationToken cancellationToken = default(CancellationToken))
		{
			throw new NotSupportedException();
		}

		public virtual Task<ICloudEntry> Copy(ICloudFolder folder, string name, CancellationToken cancellationToken = default(CancellationToken))
		{
			throw new NotSupportedException();
		}
	}
}
