using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker
{
    /// <summary>
    /// What the panes ask of the pickers: accounts by id or kind, sign-in by the ids a pane keeps
    /// (pins, tabs, recent entries), display names, and moving or copying entries into a folder.
    /// </summary>
    public partial class PickerManager
    {
        /// <summary>
        /// Every account of every provider, signed in or not.
        /// </summary>
        IEnumerable<Picker> GetAllAccounts()
        {
            return GetPickerCreators().SelectMany(c => c.GetPickers());
        }

        public Picker[] GetPickers(int creatorId)
        {
            var creator = GetPickerCreator(creatorId);
            return creator == null ? new Picker[0] : creator.GetPickers().Where(p => p.IsAuthorized).ToArray();
        }

        public Picker[] GetPickers(PickerType type)
        {
            return GetPickers().Where(p => p.Type == type).ToArray();
        }

        /// <summary>
        /// The signed-in accounts whose provider offers every capability asked for.
        /// </summary>
        public Picker[] GetPickers(ulong caps)
        {
            return GetPickers().Where(p => (p.Caps & caps) == caps).ToArray();
        }

        public Picker GetPicker(string authId)
        {
            return GetAllAccounts().FirstOrDefault(p => p.PickerAuthId == authId);
        }

        /// <summary>
        /// The picker of a kind that needs no account (the computer's own storage).
        /// </summary>
        public Picker GetLocalPicker(PickerType type)
        {
            return GetAllAccounts().FirstOrDefault(p => p.Type == type);
        }

        /// <summary>
        /// The kind of the provider; Invalid for a provider the host no longer has.
        /// </summary>
        public PickerType GetPickerType(int creatorId)
        {
            var creator = GetPickerCreator(creatorId);
            return creator == null ? PickerType.Invalid : creator.PickerType;
        }

        public bool IsAuthorized(string authId)
        {
            var picker = GetPicker(authId);
            return picker != null && picker.IsAuthorized;
        }

        public Task Logout(string authId)
        {
            var picker = GetPicker(authId);
            if (picker == null)
                return Task.Factory.FaultedTask(new ArgumentException("No account " + authId, "authId"));
            return picker.Logout();
        }

        /// <summary>
        /// Signs the kept account in; false where there is no such account or sign-in fails.
        /// </summary>
        public bool Login(int creatorId, string authId, string nickName, IntPtr owner)
        {
            var picker = GetPicker(creatorId, authId);
            if (picker == null)
                return false;
            try
            {
                picker.Login().Wait();
                return true;
            }
            catch (AggregateException)
            {
                return false;
            }
        }

        /// <summary>
        /// Signs in the account kept under authId again, or a new account of the provider where
        /// none is kept; a nickname given is the account's.
        /// </summary>
        public Task<Picker> CreateNewAccount(IntPtr owner, int creatorId, string authId = null, string nickName = null)
        {
            var existing = authId == null ? null : GetPicker(creatorId, authId);
            var signIn = existing == null
                ? CreateNewAccount(creatorId)
                : Task<Picker>.Factory.StartNewTCS(tcs => existing.Login().ContinueWithTCS(tcs, () => tcs.TrySetResult(existing)));
            if (string.IsNullOrEmpty(nickName))
                return signIn;
            return Task<Picker>.Factory.StartNewTCS(tcs => signIn.ContinueWithTCS(tcs, picker =>
            {
                picker.AuthNickName = nickName;
                tcs.TrySetResult(picker);
            }));
        }

        /// <summary>
        /// The name the panes show for an account: the provider's, with the account's nickname.
        /// </summary>
        public string GetPickerDisplayInfo(int creatorId, string authId, string nickName)
        {
            var creator = GetPickerCreator(creatorId);
            var name = creator == null ? string.Empty : creator.ShortDesc;
            return string.IsNullOrEmpty(nickName) ? name : name + " (" + nickName + ")";
        }

        /// <summary>
        /// The cloud providers that keep several accounts and offer every capability asked for.
        /// </summary>
        public List<PickerCreator> FilterMultiAccountSupportCloudPickerCreator(ulong caps)
        {
            return GetPickerCreators().Where(c => c.SupportMultiAccount && (c.Caps & caps) == caps && c.PickerType == PickerType.Cloud).ToList();
        }

        /// <summary>
        /// The account of an entry kept with its provider's id only: the provider's signed-in
        /// account; where there is none, a new one signed in unless silent.
        /// </summary>
        public bool GetPickerInfoForCompatibility(int creatorId, IntPtr owner, bool silent, out string authId, out string nickName)
        {
            authId = null;
            nickName = null;
            var picker = GetPickers(creatorId).FirstOrDefault();
            if (picker == null && !silent)
            {
                try
                {
                    picker = CreateNewAccount(owner, creatorId).Result;
                }
                catch (AggregateException)
                {
                    return false;
                }
            }
            if (picker == null)
                return false;
            authId = picker.PickerAuthId;
            nickName = picker.AuthNickName;
            return true;
        }

        /// <summary>
        /// Whether the account can be used: it is signed in, or (where asked to) signs in now.
        /// </summary>
        public bool ValidatePicker(Picker picker, IntPtr owner, bool loginIfNeeded)
        {
            if (picker.IsAuthorized)
                return true;
            if (!loginIfNeeded)
                return false;
            try
            {
                picker.Login().Wait();
                return true;
            }
            catch (AggregateException)
            {
                return false;
            }
        }

        /// <summary>
        /// Moves or copies the list's entries into the folder. Within one account the service
        /// moves or copies; into another account a file is read and written anew (a folder with
        /// its content), and a move then deletes the source. names holds each entry's path in the
        /// folder. A failure faults out as the service's exception.
        /// </summary>
        public bool MoveCopyFile(IntPtr owner, DownloadList downloadList, IPickerFolder destFolder, bool move, MoveCopyOptions options, out string[] names, bool showProgress = true)
        {
            if (destFolder.Entry == null)
                destFolder.Load().Wait();
            var target = (ICloudFolder)destFolder.Entry;
            var taken = new HashSet<string>(target.List().Result.Select(e => e.Name), StringComparer.OrdinalIgnoreCase);
            var result = new List<string>();
            for (int i = 0; i < downloadList.Count; i++)
            {
                var item = downloadList[i];
                var name = item.entry.Name;
                if (taken.Contains(name))
                {
                    if ((options & MoveCopyOptions.AutoRename) != 0)
                        name = FreeName(name, taken);
                    else if ((options & MoveCopyOptions.OverwriteNoDialog) != 0)
                        target.List().Result.First(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase)).Delete().Wait();
                }
                if (item.Picker != null && item.Picker.PickerCreatorId == destFolder.Picker.PickerCreatorId && item.Picker.PickerAuthId == destFolder.Picker.PickerAuthId)
                    (move ? item.entry.Move(target, name) : item.entry.Copy(target, name)).Wait();
                else
                {
                    CopyAcross(item.entry, target, name).Wait();
                    if (move)
                        item.entry.Delete().Wait();
                }
                taken.Add(name);
                result.Add(destFolder.FullPath + Path.DirectorySeparatorChar + name);
            }
            names = result.ToArray();
            return true;
        }

        /// <summary>
        /// The items whose names match one of the include patterns (all where none is given) and
        /// none of the exclude patterns (wildcards * and ?, case ignored). Folders are filtered
        /// only where filterFolders is set; else they pass, their files being filtered once
        /// expanded.
        /// </summary>
        public static DownloadList Filter(DownloadList list, string[] includes, string[] excludes, bool filterFolders)
        {
            var result = new DownloadList();
            for (int i = 0; i < list.Count; i++)
            {
                var item = list[i];
                var name = item.entry.Name;
                if ((!filterFolders && item.entry is ICloudFolder)
                    || ((includes == null || includes.Length == 0 || includes.Any(p => WildcardMatch(p, name))) && (excludes == null || !excludes.Any(p => WildcardMatch(p, name)))))
                    result.Add(item);
            }
            return result;
        }

        static bool WildcardMatch(string pattern, string name)
        {
            var regex = "^" + System.Text.RegularExpressions.Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            return System.Text.RegularExpressions.Regex.IsMatch(name, regex, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        static string FreeName(string name, HashSet<string> taken)
        {
            var stem = Path.GetFileNameWithoutExtension(name);
            var extension = Path.GetExtension(name);
            for (int n = 2; ; n++)
            {
                var candidate = stem + " (" + n + ")" + extension;
                if (!taken.Contains(candidate))
                    return candidate;
            }
        }

        /// <summary>
        /// Copies an entry of one service into a folder of another.
        /// </summary>
        static async Task CopyAcross(ICloudEntry entry, ICloudFolder target, string name)
        {
            var folder = entry as ICloudFolder;
            if (folder != null)
            {
                var created = await target.CreateFolder(name, CancellationToken.None);
                foreach (var child in await folder.List())
                    await CopyAcross(child, created, child.Name);
                return;
            }
            var file = (ICloudFile)entry;
            using (var content = new MemoryStream())
            {
                var download = file as ICloudFileDownloadUpload;
                if (download != null)
                    await download.Download(0, file.FileSize, content, CancellationToken.None, null);
                else
                    await ((ICloudFileReadWrite)file).ReadStream((offset, stream) => stream.CopyToAsync(content), 0, file.FileSize, CancellationToken.None);
                content.Position = 0;
                await CreateFile(target, name, content);
            }
        }
    }
}
