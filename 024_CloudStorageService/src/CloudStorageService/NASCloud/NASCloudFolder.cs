using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService.NASCloud
{
    /// <summary>
    /// Represents a folder on one WD device; its children, new folders, new files and searches go
    /// through the device's proxy URL.
    /// </summary>
    internal class NASCloudFolder : NASCloudEntry, ICloudFolder, ICloudFolderCreateFileUpload, ICloudFolderSearchFiles
    {
        public NASCloudFolder(Item item, NASCloudFolder parentFolder, Device device, NASCloudService service) : base(item, parentFolder, device, service)
        {
            _isFolder = true;
        }

        public NASCloudFolder(string id, string name, NASCloudFolder parentFolder, Device device, NASCloudService service) : base(id, name, parentFolder, device, service)
        {
            _isFolder = true;
        }

        /// <summary>
        /// A folder is searched by exact name among its children, or by text over the whole device
        /// when subfolders are searched too.
        /// </summary>
        public virtual SearchCapability SearchCapability
        {
            get { return SearchCapability.Name | SearchCapability.Recursive; }
        }

        /// <summary>
        /// Lists the children page by page; the device's trash folder is not shown.
        /// </summary>
        public virtual Task<ICloudEntry[]> List(CancellationToken cancellationToken = default)
        {
            return Task<ICloudEntry[]>.Factory.StartNewTCS(tcs =>
            {
                ListPage(tcs, new List<ICloudEntry>(), null, cancellationToken);
            });
        }

        void ListPage(TaskCompletionSource<ICloudEntry[]> tcs, List<ICloudEntry> entries, string pageToken, CancellationToken cancellationToken)
        {
            NASCloudAPI.ListItems(_service, _proxyURL, ItemId, pageToken, cancellationToken).ContinueWithTCS(tcs, infos =>
            {
                foreach (var item in infos.items ?? new Item[0])
                {
                    if (item.name != NASCloudAPI.TrashFolderName)
                        entries.Add(CreateEntry(item, this));
                }
                if (string.IsNullOrEmpty(infos.pageToken))
                    tcs.TrySetResult(entries.ToArray());
                else
                    ListPage(tcs, entries, infos.pageToken, cancellationToken);
            });
        }

        /// <summary>
        /// An item of the folder mime type becomes a folder, any other a file.
        /// </summary>
        NASCloudEntry CreateEntry(Item item, NASCloudFolder parent)
        {
            if (item.mimeType == NASCloudAPI.FolderMimeType)
                return new NASCloudFolder(item, parent, _device, _service);
            return new NASCloudFile(item, parent, _device, _service);
        }

        public Task<ICloudFolder> CreateFolder(string name, CancellationToken cancellationToken = default)
        {
            return Task<ICloudFolder>.Factory.StartNewTCS(tcs =>
            {
                NASCloudAPI.CreateItem(_service, _proxyURL, name, ItemId, NASCloudAPI.FolderMimeType, null, cancellationToken).ContinueWithTCS(tcs, itemId =>
                {
                    var folder = new NASCloudFolder(itemId + ">item", name, this, _device, _service);
                    folder.Load().ContinueWithTCS(tcs, () => tcs.TrySetResult(folder));
                });
            });
        }

        /// <summary>
        /// Creates an empty file.
        /// </summary>
        public Task<ICloudFile> CreateFile(string name, CancellationToken cancellationToken)
        {
            return Task<ICloudFile>.Factory.StartNewTCS(tcs =>
            {
                NASCloudAPI.CreateItem(_service, _proxyURL, name, ItemId, CloudMimeTypeMapping.GetMimeType(name), null, cancellationToken).ContinueWithTCS(tcs, itemId =>
                {
                    var file = new NASCloudFile(itemId + ">item", name, this, _device, _service);
                    file.Load().ContinueWithTCS(tcs, () => tcs.TrySetResult(file));
                });
            });
        }

        /// <summary>
        /// Uploads a new file in resumable units; a failed upload can be continued by handing the
        /// exception's ResumableData back in.
        /// </summary>
        public Task<ICloudFile> CreateFileUpload(string name, Stream stream, CancellationToken cancellationToken, Action<long> progress, object extraResumableData = null)
        {
            return Task<ICloudFile>.Factory.StartNewTCS(tcs =>
            {
                NASCloudAPI.ResumableUpload(_service, _proxyURL, name, ItemId, stream, null, progress, extraResumableData, cancellationToken).ContinueWithTCS(tcs, itemId =>
                {
                    var file = new NASCloudFile(itemId + ">item", name, this, _device, _service);
                    file.Load().ContinueWithTCS(tcs, () => tcs.TrySetResult(file));
                });
            });
        }

        /// <summary>
        /// Without subfolders the child of that exact name is looked up; with subfolders the
        /// device's text search runs (over every device for the multi-device root) and the matches
        /// below this folder are kept. Each page of matches reaches the callback as it comes.
        /// </summary>
        public Task<ICloudEntry[]> SearchFiles(string name, SearchOptions searchOptions, Action<ICloudEntry[]> enumCloudEntryVirtualizationAction, CancellationToken cancellationToken = default)
        {
            return Task<ICloudEntry[]>.Factory.StartNewTCS(tcs =>
            {
                if (_device != null && (searchOptions == null || !searchOptions.IsAllSubfolders))
                {
                    NASCloudAPI.SearchInFolder(_service, _proxyURL, ItemId, Uri.EscapeDataString(name), cancellationToken).ContinueWithTCSTask(tcs, task =>
                    {
                        if (task.Status == TaskStatus.Faulted && task.Exception.InnerException is CloudFileNotFoundException)
                        {
                            tcs.TrySetResult(new ICloudEntry[0]);
                        }
                        else if (task.Status == TaskStatus.RanToCompletion)
                        {
                            var found = new ICloudEntry[] { CreateEntry(task.Result, this) };
                            enumCloudEntryVirtualizationAction?.Invoke(found);
                            tcs.TrySetResult(found);
                        }
                        else
                        {
                            task.TransferToTCS(tcs);
                        }
                    });
                    return;
                }

                var devices = _device != null ? new[] { _device } : _service.Devices;
                // Only this folder's own subtree; a device root holds every match of its device.
                string topId = _device != null && !(this is NASCloudDeviceFolder) ? ItemId : null;
                var searches = devices.Select(device => SearchDevice(device, ((NASCloudFolder)_service.GetDeviceFolder(device.id)).ItemId, topId,
                    Uri.EscapeDataString(name), null, new Dictionary<string, string>(), enumCloudEntryVirtualizationAction, cancellationToken)).ToArray();
                Task.Factory.ContinueWhenAllTCSTask(searches, tcs, done =>
                {
                    var failed = done.FirstOrDefault(t => t.Status != TaskStatus.RanToCompletion);
                    if (failed != null)
                        failed.TransferToTCS(tcs);
                    else
                        tcs.TrySetResult(done.SelectMany(t => t.Result).ToArray());
                });
            });
        }

        /// <summary>
        /// One device's text search, every page; parents maps each folder id seen to its parent id.
        /// </summary>
        Task<ICloudEntry[]> SearchDevice(Device device, string rootId, string topId, string text, string pageToken, Dictionary<string, string> parents,
            Action<ICloudEntry[]> action, CancellationToken cancellationToken)
        {
            return Task<ICloudEntry[]>.Factory.StartNewTCS(tcs =>
            {
                NASCloudAPI.SearchInMetadata(_service, device.netWork.proxyURL, text, pageToken, cancellationToken).ContinueWithTCS(tcs, result =>
                {
                    var page = new List<ICloudEntry>();
                    foreach (var match in result.matches ?? new Match[0])
                    {
                        var item = match.item;
                        if (item == null || item.name == NASCloudAPI.TrashFolderName)
                            continue;
                        if (topId != null && !IsBelow(device, item.parentId, rootId, topId, parents, cancellationToken))
                            continue;
                        page.Add(item.mimeType == NASCloudAPI.FolderMimeType
                            ? (NASCloudEntry)new NASCloudFolder(item, null, device, _service)
                            : new NASCloudFile(item, null, device, _service));
                    }
                    if (page.Count > 0)
                        action?.Invoke(page.ToArray());
                    if (string.IsNullOrEmpty(result.pageToken))
                    {
                        tcs.TrySetResult(page.ToArray());
                        return;
                    }
                    SearchDevice(device, rootId, topId, text, result.pageToken, parents, action, cancellationToken).ContinueWithTCS(tcs, rest =>
                        tcs.TrySetResult(page.Concat(rest).ToArray()));
                });
            });
        }

        /// <summary>
        /// Whether the folder folderId is topId or lies below it, walking up through the device's
        /// items until topId or the device root is reached.
        /// </summary>
        bool IsBelow(Device device, string folderId, string rootId, string topId, Dictionary<string, string> parents, CancellationToken cancellationToken)
        {
            while (!string.IsNullOrEmpty(folderId) && folderId != rootId)
            {
                if (folderId == topId)
                    return true;
                string parentId;
                if (!parents.TryGetValue(folderId, out parentId))
                {
                    parentId = NASCloudAPI.GetItemInfo(_service, device.netWork.proxyURL, folderId, cancellationToken).Result.parentId;
                    parents[folderId] = parentId;
                }
                folderId = parentId;
            }
            return false;
        }
    }
}
