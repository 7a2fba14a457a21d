/*
 * Root picker entry for a folder that is not authenticated. It cannot log out. Whether it shows on
 * the file pane comes from a stored per-creator setting, read through the creator's RootKey, but
 * only when the entry was built with isOnFilePane set.
 */
using System;
using System.Reflection;

namespace CloudStoragePicker.V230.WPFUI.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class DummyWpfRootPickerEntry : WpfRootPickerEntry
    {
        private bool _isOnFilePane = false;
        public DummyWpfRootPickerEntry(PickerEntry.NotAuthPickerFolder pickerFolder, bool isOnFilePane)
            :base(pickerFolder)
        {
            _isOnFilePane = isOnFilePane;
        }

        public override void Logout()
        {
            throw new NotSupportedException();
        }

        [Obfuscation(Exclude = true)]
        public override bool IsShowOnFilePane
        {
            get
            {
                var pickerCreator = PickerManager.Instance.GetPickerCreator(PickerEntryExtension.GetPickerCreatorId(_rootPickerFolder));
                if (_isOnFilePane == false)
                {
                    return false;
                }
                return PickerRegeditOperationForWPF.GetShowOnFilePane(pickerCreator.RootKey);
            }
            set
            {
                // The setter writes the stored setting regardless of isOnFilePane, then raises the
                // change so bindings re-read the getter.
                SetShowOnFilePane(PickerEntryExtension.GetPickerCreatorId(_rootPickerFolder), value);
                Notify("IsShowOnFilePane");
            }
        }

        /// <summary>
        /// Looks the creator up by id and writes only when the stored value differs.
        /// </summary>
        public static void SetShowOnFilePane(int creatorId, bool value)
        {
            var pickerCreator = PickerManager.Instance.GetPickerCreator(creatorId);
            if (PickerRegeditOperationForWPF.GetShowOnFilePane(pickerCreator.RootKey) != value)
            {
                PickerRegeditOperationForWPF.SetShowOnFilePane(value, pickerCreator.RootKey);
            }
        }
    }
}
