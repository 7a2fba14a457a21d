extern alias CloudPicker;

using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using CloudPicker::CloudStoragePicker;
using CloudPicker::CloudStoragePicker.PickerEntry;
using CloudPicker::CloudStorageService;
using GalroVel.View;

namespace GalroVel
{
    /// <summary>
    /// A cloud account of the picker core as the background tools use it: the account's picker
    /// (made by the provider's picker creator, which the main program registered with the
    /// PickerManager) and its ICloudService. An account with no kept sign-in is not signed in,
    /// lists nothing and downloads nothing.
    /// </summary>
    public class PickerCustomCloud : ICustomCloud
    {
        private const string DateFormat = "yyyyMMddHHmmss";

        private readonly int _spid;
        private readonly string _authId;
        private Picker _picker;
        private bool _loggedIn;
        private string _name;
        private string _lastError = string.Empty;
        private ReadRange _readRange;

        /// <summary>
        /// The native view of the account: the background-tools DLL calls it to read a range of an
        /// item into its buffer; it answers the bytes read, or -1.
        /// </summary>
        private delegate long ReadRange([MarshalAs(UnmanagedType.LPWStr)] string itemId, [MarshalAs(UnmanagedType.LPWStr)] string name, long offset, long length, IntPtr buffer);

        public PickerCustomCloud(int spid, string authId)
        {
            _spid = spid;
            _authId = authId ?? string.Empty;
        }

        /// <summary>
        /// The ids of the providers registered with the picker core.
        /// </summary>
        public static int[] GetProviderIds()
        {
            return PickerManager.Instance.GetPickerCreators().Select(c => c.Id).ToArray();
        }

        private Picker Picker => _picker ?? (_picker = PickerManager.Instance.GetPicker(_spid, _authId));

        /// <summary>
        /// The account's service, signed in with the kept sign-in on first use; null where the
        /// account is not signed in.
        /// </summary>
        private ICloudService Service()
        {
            if (!IsAuthorized2())
            {
                return null;
            }
            if (!_loggedIn)
            {
                Picker.Login().Wait();
                _loggedIn = true;
            }
            return Picker.Service;
        }

        private static Task<ICloudFolder> GetFolder(ICloudService service, string id)
        {
            return string.IsNullOrEmpty(id) ? service.GetKnownFolder(KnownFolderKey.Root) : Task.FromResult(service.GetFolderById(id));
        }

        /// <summary>
        /// A cloud exception of the core made from its cause alone (a server that can't be reached)
        /// has only the default text; its base exception, the cause, tells the user what failed.
        /// </summary>
        private bool Fail(AggregateException e)
        {
            _lastError = (e.InnerException ?? e).GetBaseException().Message;
            return false;
        }

        public bool IsAuthorized2() => Picker != null && Picker.IsAuthorized;

        public bool IsCloudItemExists(string itemId, string parentId, string name, bool isFolder)
        {
            try
            {
                ICloudService service = Service();
                return service != null && GetFolder(service, parentId).Result.List().Result
                    .Any(e => (e is ICloudFolder) == isFolder && (string.IsNullOrEmpty(itemId) ? e.Name == name : e.Id == itemId));
            }
            catch (AggregateException e)
            {
                return Fail(e);
            }
        }

        public void GetCloudSpace(out ulong total, out ulong used)
        {
            total = 0;
            used = 0;
            try
            {
                ICloudService service = Service();
                if (service != null)
                {
                    CloudQuota quota = service.GetQuota().Result;
                    total = (ulong)(quota.total ?? 0);
                    used = (ulong)quota.used;
                }
            }
            catch (AggregateException e)
            {
                Fail(e);
            }
        }

        public string GetNickName() => Picker?.AuthNickName ?? string.Empty;

        /// <summary>
        /// The account's name at the provider (its e-mail address, else its user name).
        /// </summary>
        public string GetName()
        {
            if (_name == null)
            {
                try
                {
                    ICloudService service = Service();
                    if (service == null)
                    {
                        return string.Empty;
                    }
                    CloudAccountInfo info = service.GetAccountInfo().Result;
                    _name = info.email ?? info.userName ?? info.displayName ?? string.Empty;
                }
                catch (AggregateException e)
                {
                    Fail(e);
                    return string.Empty;
                }
            }
            return _name;
        }

        public string GetShortDesc() => PickerManager.Instance.GetPickerCreator(_spid)?.ShortDesc ?? string.Empty;

        /// <summary>
        /// The provider the background-tools DLL reads this account's items through (the account
        /// keeps it alive).
        /// </summary>
        public IntPtr GetCloudProvider() => Marshal.GetFunctionPointerForDelegate(_readRange ?? (_readRange = Read));

        private long Read(string itemId, string name, long offset, long length, IntPtr buffer)
        {
            try
            {
                ICloudService service = Service();
                if (service == null)
                {
                    return -1;
                }
                MemoryStream target = new MemoryStream();
                Download(service, itemId, name, offset, length, target, CancellationToken.None, null).Wait();
                int read = (int)Math.Min(target.Length, length);
                Marshal.Copy(target.GetBuffer(), 0, buffer, read);
                return read;
            }
            catch (AggregateException e)
            {
                Fail(e);
                return -1;
            }
        }

        /// <summary>
        /// Lists the folder itemId (the account's root where none is given) into cloudItemList.
        /// </summary>
        public bool AnalysisPhase(CloudItemList cloudItemList, string fullPath, string itemId, string parentId)
        {
            try
            {
                ICloudService service = Service();
                if (service == null)
                {
                    return false;
                }
                ICloudFolder folder = GetFolder(service, itemId).Result;
                foreach (ICloudEntry entry in folder.List().Result)
                {
                    cloudItemList.AddCloudItem(new CloudItem
                    {
                        AuthId = _authId,
                        ItemId = entry.Id,
                        ParentId = folder.Id,
                        Name = entry.Name,
                        Path = Path.Combine(fullPath ?? string.Empty, entry.Name),
                        Length = (entry as ICloudFile)?.FileSize ?? 0,
                        IsFolder = entry is ICloudFolder,
                        Created = entry.CreateDate.ToString(DateFormat, CultureInfo.InvariantCulture),
                        Modified = entry.ModifiedDate.ToString(DateFormat, CultureInfo.InvariantCulture),
                    });
                }
                return true;
            }
            catch (AggregateException e)
            {
                return Fail(e);
            }
        }

        public string GetLastErrorDescription() => _lastError;

        /// <summary>
        /// The folders pinned in the main program's file pane (pins of files are left out).
        /// </summary>
        public ItemList GetPinnedItems()
        {
            ItemList items = new ItemList();
            foreach (PinFileInfo pin in PinManager.GetPinnedInfos().Where(p => !p.IsFile))
            {
                items.AddFolder(new Folder { name = pin.FullPath, spid = pin.PickerCreatorId, aid = pin.PickerAuthId, iid = pin.EntryId });
            }
            return items;
        }

        /// <summary>
        /// Asks the user (title and button text are the caller's) and downloads the items into the
        /// folder with a progress bar; closing the window cancels.
        /// </summary>
        public bool DownloadCloudItem(CloudItemList items, string folder, IntPtr hwnd, string title, string buttonText)
        {
            using (DownloadProgressForm form = new DownloadProgressForm(title, buttonText, items.items.Sum(i => i.Length),
                (cancel, progress) => Download(items, folder, cancel, progress)))
            {
                return form.ShowDialog(hwnd) == System.Windows.Forms.DialogResult.OK;
            }
        }

        public bool DownloadCloudItemSilent(CloudItemList items, string folder)
        {
            return Download(items, folder, CancellationToken.None, null);
        }

        /// <summary>
        /// Downloads each file of the list into the folder under its name; progress is told the
        /// bytes of the whole list done so far.
        /// </summary>
        private bool Download(CloudItemList items, string folder, CancellationToken cancel, Action<long> progress)
        {
            try
            {
                ICloudService service = Service();
                if (service == null)
                {
                    return false;
                }
                long before = 0;
                foreach (CloudItem item in items.items.Where(i => !i.IsFolder))
                {
                    Action<long> fileProgress = progress == null ? null : new Action<long>(done => progress(before + done));
                    using (FileStream target = File.Create(Path.Combine(folder, item.Name)))
                    {
                        Download(service, item.ItemId, item.Name, 0, item.Length, target, cancel, fileProgress).Wait();
                    }
                    before += item.Length;
                }
                return true;
            }
            catch (AggregateException e)
            {
                return Fail(e);
            }
        }

        private static Task Download(ICloudService service, string itemId, string name, long offset, long length, Stream target, CancellationToken cancel, Action<long> progress)
        {
            ICloudFile file = service.GetFileById(itemId, name);
            ICloudFileDownloadUpload download = file as ICloudFileDownloadUpload;
            return download != null
                ? download.Download(offset, length, target, cancel, progress)
                : ((ICloudFileReadWrite)file).ReadStream(CloudPicker::CloudStorageService.Utils.DownloadAction(target, cancel, progress, length), offset, length, cancel);
        }
    }
}
