using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GalroVel
{
    /// <summary>
    /// A folder named in a tool's config: a local path, or a cloud item (picker id, account, ids).
    /// </summary>
    public class CustomFolder
    {
        public int Spid { get; set; }
        public string AuthId { get; set; }
        public string NickName { get; set; }
        public string ParentId { get; set; }
        public string ItemId { get; set; }
        public string FullPath { get; set; }
    }

    /// <summary>
    /// One cloud entry as a provider lists it. Dates are "yyyyMMddHHmmss" strings.
    /// </summary>
    [DataContract]
    public class CloudItem
    {
        [DataMember] public string AuthId { get; set; }
        [DataMember] public string ItemId { get; set; }
        [DataMember] public string ParentId { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Path { get; set; }
        [DataMember] public long Length { get; set; }
        [DataMember] public bool IsFolder { get; set; }
        [DataMember] public string Created { get; set; }
        [DataMember] public string Modified { get; set; }
    }

    /// <summary>
    /// The entries of one cloud folder (or a set of items to download).
    /// </summary>
    public class CloudItemList
    {
        private readonly List<CloudItem> _items = new List<CloudItem>();

        public CloudItemList()
        {
        }

        public CloudItemList(string fullPath, int spid)
        {
            FullPath = fullPath;
            Spid = spid;
        }

        public string FullPath { get; set; }

        public int Spid { get; set; }

        public CloudItem[] items => _items.ToArray();

        public void AddCloudItem(CloudItem item)
        {
            _items.Add(item);
        }

        public void Clear()
        {
            _items.Clear();
        }
    }

    /// <summary>
    /// A cloud account as the background tools use it (sign-in state, listing, downloads, space).
    /// </summary>
    public interface ICustomCloud
    {
        bool IsAuthorized2();
        bool IsCloudItemExists(string itemId, string parentId, string name, bool isFolder);
        void GetCloudSpace(out ulong total, out ulong used);
        string GetNickName();
        string GetName();
        string GetShortDesc();
        IntPtr GetCloudProvider();
        bool AnalysisPhase(CloudItemList cloudItemList, string fullPath, string itemId, string parentId);
        string GetLastErrorDescription();
        ItemList GetPinnedItems();
        bool DownloadCloudItem(CloudItemList items, string folder, IntPtr hwnd, string title, string buttonText);
        bool DownloadCloudItemSilent(CloudItemList items, string folder);
    }

    /// <summary>
    /// A cloud account reached through the provider the host registered for its picker id
    /// (Utils.CloudProviders). With no provider the account is not signed in, lists nothing and
    /// downloads nothing.
    /// </summary>
    public class WzBGTCustomCloud : ICustomCloud
    {
        private readonly int _spid;
        private readonly string _authId;
        private readonly ICustomCloud _provider;

        public WzBGTCustomCloud(int spid, string authId, ICustomCloud provider)
        {
            _spid = spid;
            _authId = authId ?? string.Empty;
            _provider = provider;
        }

        private bool HasProvider()
        {
            return _provider != null;
        }

        public bool IsAuthorized2() => HasProvider() && _provider.IsAuthorized2();

        public bool IsCloudItemExists(string itemId, string parentId, string name, bool isFolder) =>
            HasProvider() && _provider.IsCloudItemExists(itemId, parentId, name, isFolder);

        public void GetCloudSpace(out ulong total, out ulong used)
        {
            total = 0;
            used = 0;
            if (HasProvider())
            {
                _provider.GetCloudSpace(out total, out used);
            }
        }

        public string GetNickName() => HasProvider() ? _provider.GetNickName() : _authId;

        public string GetName() => HasProvider() ? _provider.GetName() : string.Empty;

        public string GetShortDesc() => HasProvider() ? _provider.GetShortDesc() : string.Empty;

        public IntPtr GetCloudProvider() => HasProvider() ? _provider.GetCloudProvider() : IntPtr.Zero;

        public bool AnalysisPhase(CloudItemList cloudItemList, string fullPath, string itemId, string parentId) =>
            HasProvider() && _provider.AnalysisPhase(cloudItemList, fullPath, itemId, parentId);

        public string GetLastErrorDescription() => HasProvider() ? _provider.GetLastErrorDescription() : string.Empty;

        public ItemList GetPinnedItems() => HasProvider() ? _provider.GetPinnedItems() : new ItemList();

        public bool DownloadCloudItem(CloudItemList items, string folder, IntPtr hwnd, string title, string buttonText) =>
            HasProvider() && _provider.DownloadCloudItem(items, folder, hwnd, title, buttonText);

        public bool DownloadCloudItemSilent(CloudItemList items, string folder) =>
            HasProvider() && _provider.DownloadCloudItemSilent(items, folder);
    }
}
