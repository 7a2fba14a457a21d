/*
 * An observable list of DownloadInfo items that also carries an unmanaged pointer, which only its
 * constructor can set.
 */
using System;
using System.Collections.ObjectModel;

namespace CloudStoragePicker.V215.WPFUI
{
    /// <summary>
    /// Download download list
    /// </summary>
    public class DownloadList : ObservableCollection<DownloadInfo>
    {
        public IntPtr pDownloadList { get; private set; }
        public DownloadList(IntPtr pList)
        {
            pDownloadList = pList;
        }
    }
}
