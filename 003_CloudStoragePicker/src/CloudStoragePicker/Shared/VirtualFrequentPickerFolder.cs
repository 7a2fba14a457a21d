using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker.PickerEntry
{
    /// <summary>
    /// The file pane's Frequent Folders root: the folders the host lists as used most often (the
    /// delegate asks the host for them).
    /// </summary>
    public class VirtualFrequentPickerFolder : BaseRootPickerFolder, IParserRootFolderCluster
    {
        readonly string _id;
        readonly Func<List<FrequentFolder>> _getFrequentFolders;

        public VirtualFrequentPickerFolder(string name, Picker localPicker, Icon icon, string sortIndex, IconImages iconImages, Func<List<FrequentFolder>> getFrequentFolders)
            : base(name, localPicker, null, null, iconImages, iconImages == null || icon == null ? -1 : iconImages.RegisterCustomIcon(icon), false)
        {
            _id = "Virtual|" + sortIndex + "|" + name;
            SortIndex = sortIndex;
            _getFrequentFolders = getFrequentFolders;
        }

        public override string Id { get { return _id; } }

        public override string DisplayName { get { return Name; } }

        public override bool SupportLogin { get { return false; } }

        public override bool Loggedin { get { return true; } }

        public override bool HasQuota { get { return false; } }

        public override bool SupportRename { get { return false; } }

        public override bool CanbePin { get { return false; } }

        /// <summary>
        /// The host's frequent folders, asked for on each call.
        /// </summary>
        public List<FrequentFolder> GetFrequentFolders()
        {
            return _getFrequentFolders();
        }

        /// <summary>
        /// The host's frequent folders carry no path in this build (FrequentFolder has no members
        /// yet), so the root cannot be listed.
        /// </summary>
        protected override Task<ICloudFolder> GetFolder()
        {
            return Task<ICloudFolder>.Factory.FaultedTask(new NotSupportedException("FrequentFolder holds no folder path"));
        }
    }
}
