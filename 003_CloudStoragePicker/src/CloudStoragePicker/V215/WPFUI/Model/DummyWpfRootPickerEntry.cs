/*
 * Holds a root entry for a folder that needs no login. Its file-pane visibility is stored per
 * picker creator rather than per picker. The getter and the static SetShowOnFilePane both look up
 * the creator through PickerManager by the folder's creator id, then read or write the flag under
 * the creator's RootKey. Login is inherited and Logout is refused.
 */
using System;
using CloudStoragePicker.PickerEntry;
using System.Reflection;

namespace CloudStoragePicker.V215.WPFUI.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class DummyWpfRootPickerEntry : WpfRootPickerEntry
    {
        private readonly bool _isOnFilePane;

        public DummyWpfRootPickerEntry(NotAuthPickerFolder pickerFolder, bool isOnFilePane)
            : base(pickerFolder)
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
                var creator = PickerManager.Instance.GetPickerCreator(_rootPickerFolder.GetPickerCreatorId());
                // An entry built with isOnFilePane false always reports false, whatever the
                // registry holds.
                if (!_isOnFilePane)
                    return false;
                else
                    return PickerRegeditOperationForWPF.GetShowOnFilePane(creator.RootKey);
            }
            set
            {
                SetShowOnFilePane(_rootPickerFolder.GetPickerCreatorId(), value);
                // Notifies on every set, even when SetShowOnFilePane found the stored value
                // already equal and wrote nothing.
                Notify("IsShowOnFilePane");
            }
        }


        public static void SetShowOnFilePane(int creatorId, bool value)
        {
            var creator = PickerManager.Instance.GetPickerCreator(creatorId);
            // Writes the registry only when the stored value differs from the new one.
            if (PickerRegeditOperationForWPF.GetShowOnFilePane(creator.RootKey) != value)
            {
                PickerRegeditOperationForWPF.SetShowOnFilePane(value, creator.RootKey);
            }
        }
    }
}
