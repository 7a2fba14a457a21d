/*
 * Builds a virtual folder from the items pinned in the WzBGT picker. Each pinned record becomes a
 * BGTLocalFolder or a BGTCloudFolder, depending on whether Utils.IsLocal accepts its spid. The
 * pinned list is cached in static fields for one second, so calls made within that second reuse
 * one fetch. The constructor appends every pinned folder to the config's Folders list. GetFolders
 * filters the pinned list through the config's ExclFolders and then ExcludeSubFolders before the
 * folders are scanned.
 */
using System;
using System.Collections.Generic;
using GalroVel.DAL;
using GalroVel.CommonUtils;
using GalroVel.Data.Model;
using GalroVel.Language;
using GalroVel.Logger;

namespace GalroVel.Model
{
    /// <summary>
    /// Editable Folder class
    /// </summary> 
    class BGTVirtualQuickAccessFolder : BGTVirtualFolder
    {
        /// <summary>
        /// Lifetime of pinItemsCache, in seconds.
        /// </summary>
        const double ValidTimeRange = 1.0; // In seconds

        /// <summary>
        /// Both fields are static, so the cache is shared by every instance of this class.
        /// </summary>
        static ItemList pinItemsCache = null;
        static DateTime cacheTime = DateTime.MinValue;

        /// <summary>
        /// Get Cached items
        /// </summary>
        ItemList GetCachedPinnedItems(ICustomCloud wzBGTcustomcloud)
        {
            // The list is fetched again when nothing is cached or the cache is at least one second
            // old. Example: a call 0.4 s after the fetch reuses it, while a call 1.2 s after
            // fetches again.
            if (pinItemsCache == null || DateTime.Now - cacheTime >= TimeSpan.FromSeconds(ValidTimeRange))
            {
                pinItemsCache = wzBGTcustomcloud.GetPinnedItems();
                cacheTime = DateTime.Now;
            }
            return pinItemsCache;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        ///<param name="recurse"></param>
        public BGTVirtualQuickAccessFolder(string name, ref BGToolConfigData bGToolConfigData, bool recurse, bool isScanZip) : base(name, recurse, isScanZip, BGTFolderType.VirtualQuickAccess)
        {
            // A null Folders list is replaced with an empty one before the pinned folders are
            // appended.
            if (bGToolConfigData.Folders == null)
            {
                bGToolConfigData.Folders = new System.Collections.Generic.List<BGTXMLFolder>();
            }
            var list = GetBGTQACUList();
            foreach (var d in list)
            {
                var m_item = new BGTXMLFolder();
                m_item.recurse = Recurse;
                m_item.scanZip = isScanZip;
                // A record counts as cloud when Utils.IsLocal rejects its spid. A cloud record
                // that is not a BGTCloudFolder is added with no customFolder.
                m_item.isCloudFolder = !Utils.IsLocal((Utils.PickerId)d.Spid);
                if (m_item.isCloudFolder)
                {
                    BGTCloudFolder cloudD = d as BGTCloudFolder;
                    if (cloudD != null)
                    {
                        // Cloud folders are stored with the same CustomFolder fields, AuthId and
                        // ItemId, that ExcludeFolder later compares in ExclFolders.
                        m_item.customFolder = new CustomFolder() { Spid = cloudD.Spid, AuthId = cloudD.AuthId, NickName = cloudD.NickName, ParentId = cloudD.ParentId, ItemId = cloudD.Id, FullPath = d.FullPath };
                    }

                }
                else
                {
                    m_item.customFolder = new CustomFolder() { Spid = d.Spid, FullPath = d.FullPath };

                }

                bGToolConfigData.Folders.Add(m_item);
            }
        }

        /// <summary>
        /// Get folders
        /// </summary> 
        protected override List<BaseBGTFolder> GetFolders(BGToolConfigData data)
        {
            List<BaseBGTFolder> bgtFolders = GetBGTQACUList();

            ExcludeFolder(bgtFolders, data);

            return bgtFolders;
        }

        /// <summary>
        /// QuickAccess 폴더들을 가져옴.
        /// </summary>
        /// <returns></returns>
        public List<BaseBGTFolder> GetBGTQACUList()
        {
            // All pickers are loaded before any picker is looked up by spid.
            Utils.LoadAllPickers();
            List<BaseBGTFolder> bgtFolders = new List<BaseBGTFolder>();
            ICustomCloud wzBGTcustomcloud = Utils.GetWzBGTcustomcloud((int)Utils.PickerId.WzBGT, string.Empty);
            var resultItems = GetCachedPinnedItems(wzBGTcustomcloud);
            for (var i = 0; i < resultItems.Count; i++)
            {
                // An exception for one record is swallowed, so that record is just missing from
                // the result.
                try
                {
                    var folder = resultItems.folders[i];
                    // The converted ids are written back into the record held by the cached
                    // ItemList.
                    folder.iid = Utils.GetRealId(folder.iid);
                    folder.pid = Utils.GetRealId(folder.pid);
                    // A name with || anywhere in it is skipped.
                    if (folder.name.IndexOf("||") != -1) // Blocked
                    {
                        continue;
                    }

                    var folderName = folder.name;
                    if (!Utils.IsLocal((Utils.PickerId)folder.spid))
                    {
                        // A relative cloud name gets the account's short description as a prefix.
                        // Example: docs with short description D becomes D\docs. An empty name, or
                        // one already starting with a backslash, is kept as it is.
                        if (folderName.Length > 0 && folderName[0] != '\\')
                            folderName = Utils.GetWzBGTcustomcloud(folder.spid, folder.aid).GetShortDesc() + "\\" + folderName;
                    }
                    if (Utils.IsLocal((Utils.PickerId)folder.spid))
                    {
                        // Only the Explorer, Desktop and Invalid picker ids become local folders;
                        // any other local spid is dropped.
                        switch ((Utils.PickerId)folder.spid)
                        {
                            case Utils.PickerId.Explorer:
                            case Utils.PickerId.Desktop:
                            case Utils.PickerId.Invalid:
                                {
                                    BGTLocalFolder bGTLocalFolder = BGTLocalFolder.CreateInstance(folderName, Recurse, IsScanZip);
                                    bgtFolders.Add(bGTLocalFolder);
                                }
                                break;
                        }
                    }
                    else
                    {
                        ICustomCloud customCloud = Utils.GetWzBGTcustomcloud(folder.spid, folder.aid);
                        BGTCloudFolder bGTCloudFolder = new BGTCloudFolder(this, folder.aid, folder.iid, folder.pid, folder.spid, Recurse, BaseBGTFolder.GetName(folderName), folderName, customCloud.GetNickName(), customCloud.GetNickName(), BGTFolderType.Normal, IsScanZip);
                        bgtFolders.Add(bGTCloudFolder);
                    }

                }
                catch (Exception)
                {
                }


            }
            return bgtFolders;
        }

        /// <summary>
        /// 정리대상에 제외시킵니다.
        /// </summary>
        /// <param name="folderList"></param>
        /// <param name="data"></param>
        private void ExcludeFolder(List<BaseBGTFolder> folderList, BGToolConfigData data)
        {

            // 기존 자동 예외목록 기능 대신 전체목록 수집 후 제외하도록 변경
            if (data.ExclFolders != null)
            {
                // Each exclusion removes at most one folder. Cloud exclusions match on AuthId and
                // item Id, and local ones match on FullPath exactly, case included.
                for (var i = 0; i < data.ExclFolders.Count; i++)
                {

                    foreach (BaseBGTFolder f in folderList)
                    {
                        if (data.ExclFolders[i].isCloudFolder)
                        {
                            BGTCloudFolder cloudf = f as BGTCloudFolder;
                            if (cloudf != null)
                            {
                                if (cloudf.AuthId == data.ExclFolders[i].customFolder.AuthId && cloudf.Id == data.ExclFolders[i].customFolder.ItemId)
                                {
                                    // The break right after Remove keeps the foreach from resuming
                                    // over a changed list, which would throw
                                    // InvalidOperationException.
                                    folderList.Remove(f);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            BGTLocalFolder localf = f as BGTLocalFolder;
                            if (localf != null)
                            {
                                if (localf.FullPath == data.ExclFolders[i].customFolder.FullPath)
                                {
                                    folderList.Remove(f);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // Nested folders are dropped after the exclusions, and only when Recurse is set.
            ExcludeSubFolders(folderList);
        }
    }
}
