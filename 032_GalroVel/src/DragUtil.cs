/*
 * Builds an in-memory list of notification records from the JSON files in the temporary folder,
 * keyed by each file's full path. The constructor sets up the notification callback and scans the
 * folder once. Each readable record with an id is merged so that only one entry per id survives,
 * the newer one by its time stamp, and the losing file is deleted from disk. Callers then read
 * records by index, get the backing file path by the same index, and remove a record together with
 * its file. NotificationData is a plain property bag for one notification's display data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.IO.Compression;
using System.Runtime.InteropServices.ComTypes;
using ShellAPI;
using GalroVel.Notifications;

namespace GalroVel
{
    public class BGTNotificationList
    {
        /// <summary>
        /// Pairs each source file path (Key) with its parsed record (Value). AddLatestNotification
        /// keeps at most one entry per id.
        /// </summary>
        private List<KeyValuePair<string, BGTNotificationJsonData>> _list;

        public BGTNotificationList()
        {
            _list = new List<KeyValuePair<string, BGTNotificationJsonData>>();
            Init();
        }

        private bool Init()
        {
            NotificationHandler.GetNotificationCallBack();

            var directory = new DirectoryInfo(Utils.GetTempFolder());

            // The "*" pattern takes every file. A file that fails to parse throws, and the catch
            // below skips it, so stray files don't stop the scan.
            var files = directory.GetFiles("*");

            foreach (var file in files)
            {
                try
                {
                    var itemList = Utils.AnalysisJson(file.FullName);
                    if(itemList != null &&
                        !itemList.Empty &&
                        itemList.notificationJsonData != null &&
                        !string.IsNullOrEmpty(itemList.notificationJsonData.id))
                    {
                        // When both counters are zero the record never got its counts, so
                        // fileNumber is derived from the item list instead.
                        if (itemList.notificationJsonData.fileNumber + itemList.notificationJsonData.ignoredFileNumber == 0)
                        {
                            itemList.notificationJsonData.fileNumber = Utils.GetFilesCountFromItemList(itemList);
                        }
                        var keyValuePair = new KeyValuePair<string, BGTNotificationJsonData>(file.FullName, itemList.notificationJsonData);
                        AddLatestNotification(keyValuePair);
                    }
                }
                catch (Exception e)
                {
                    var s = e.InnerException;
                }
            }

            return true;
        }
        /// <summary>
        /// Indexes follow scan order. A newer duplicate takes over the slot of the earlier record
        /// with the same id, so indexes stay stable during the merge.
        /// </summary>
        public BGTNotificationJsonData this[int index]
        {
            get
            {
                return _list[index].Value;
            }
        }

        public int Count()
        {
            return _list.Count;
        }

        /// <summary>
        /// Uses the same index as the indexer, so a record and its backing file path are read as a
        /// pair.
        /// </summary>
        public string GetFileName(int index)
        {
            return _list[index].Key;
        }

        public void RemoveItem(string guid)
        {
            foreach(var item in _list)
            {
                // Matches when the record's id appears anywhere inside the given string, not only
                // on an exact match.
                if(guid.Contains(item.Value.id))
                {
                    try
                    {
                        if (File.Exists(item.Key))
                        {
                            File.Delete(item.Key);
                        }
                    }
                    catch (Exception e)
                    {
                        var s = e.InnerException;
                    }
                    // A failed delete is ignored and the entry still leaves the list. The break is
                    // required because removing from _list inside its foreach would throw on the
                    // next iteration.
                    _list.Remove(item);
                    break;
                }
            }
        }

        /// <summary>
        /// Appends the item unless an entry with the same id exists. In that case the older of the
        /// two is dropped from disk, and the list keeps or takes the newer one.
        /// </summary>
        private void AddLatestNotification(KeyValuePair<string, BGTNotificationJsonData> item)
        {
            for (int i = 0; i < _list.Count; ++i)
            {
                if (_list[i].Value.id == item.Value.id)
                {
                    string fileNameToRemove = item.Key;

                    // A failed parse leaves DateTime.MinValue. A record with an unreadable time
                    // therefore counts as oldest, and if both fail, the incoming file is the one
                    // deleted.
                    DateTime.TryParseExact(_list[i].Value.time, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime time1);
                    DateTime.TryParseExact(item.Value.time, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime time2);
                    if (time1 < time2)
                    {
                        fileNameToRemove = _list[i].Key;
                        _list[i] = item;
                    }
                    try
                    {
                        if (File.Exists(fileNameToRemove))
                        {
                            File.Delete(fileNameToRemove);
                        }
                    }
                    catch (Exception e)
                    {
                        var s = e.InnerException;
                    }
                    return;
                }
            }
            _list.Add(item);
        }
    }

    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class NotificationData
    {
        public System.Drawing.Icon Icon { set; get; }
        public string Title { set; get; }
        public string Summary { set; get; }
        public string Detail { set; get; }
        public string CommandLine { set; get; }
        public bool NoFile { set; get; }
        public bool ActionFinish { set; get; }

        public string FileName { set; get; }
    }
}
