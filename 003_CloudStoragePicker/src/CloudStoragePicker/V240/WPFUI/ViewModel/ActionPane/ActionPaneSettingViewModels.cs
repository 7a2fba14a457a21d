/*
 * Settings pages that slide in over the action pane, one per transform. Each subclass hands its
 * own button id to the shared base. On Save the base reports that id to the host callback and then
 * runs the inherited back step, which slides the page out and navigates back. Encrypt replaces
 * Save to report its chosen method under a separate save id, and Remove first checks that
 * something is chosen. Every page builds its command model on itself in its constructor, and that
 * runs only after the base constructor has already started the slide-in.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using CloudStoragePicker.V240.WPFUI.Commands.ActionPane;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.ActionPane
{
    /// <summary>
    /// A transform's settings page, shown when the host answers a transform's option click with
    /// true: it slides in; Save has the host run the transform (its button's id) and Back leaves
    /// it; both slide back to the root page. The host keeps the transforms' settings.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal abstract class ActionPaneSettingViewModel : ActionPaneViewModelBase
    {
        /// <summary>
        /// Button id reported to the host when Save is clicked; each subclass fixes it at
        /// construction and it never changes.
        /// </summary>
        private readonly ActionPaneButtonID _id;

        /// <summary>
        /// The base gets no notification manager because settings pages use no providers. The base
        /// constructor starts the slide-in before any subclass constructor body runs, so
        /// ViewModelCommands is still null while the slide begins.
        /// </summary>
        protected ActionPaneSettingViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation,
            Action<bool, EventHandler, bool> slideAnimation, ActionPaneButtonID id)
            : base(owner, callback, adjustPaneCursor, isAnimation, null, slideAnimation)
        {
            _id = id;
        }

        /// <summary>
        /// The host hears the click first, and only then does the page slide out and go back. An
        /// override that skips this method must call ClickBackButtonAction itself, as the encrypt
        /// page does, or the page stays open.
        /// </summary>
        public virtual void ClickSaveButtonAction()
        {
            _callback.OnActionButtonClick(_id);
            ClickBackButtonAction();
        }
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPanePDFSettingViewModel : ActionPaneSettingViewModel
    {
        public ActionPanePDFSettingViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation)
            : base(owner, callback, adjustPaneCursor, isAnimation, slideAnimation, ActionPaneButtonID.PDFButton)
        {
            // ViewModelCommands is assigned only here, with the page as the commands' target.
            ViewModelCommands = new ActionPanePDFSettingViewCommandModel(this);
        }

        public ActionPanePDFSettingViewCommandModel ViewModelCommands { get; private set; }
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneCombinePDFSettingViewModel : ActionPaneSettingViewModel
    {
        public ActionPaneCombinePDFSettingViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation)
            : base(owner, callback, adjustPaneCursor, isAnimation, slideAnimation, ActionPaneButtonID.CombinePDFButton)
        {
            // Passing CombinePDFButton to the base makes Save report that id to the host.
            ViewModelCommands = new ActionPaneCombinePDFSettingViewCommandModel(this);
        }

        public ActionPaneCombinePDFSettingViewCommandModel ViewModelCommands { get; private set; }
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneResizeSettingViewModel : ActionPaneSettingViewModel
    {
        public ActionPaneResizeSettingViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation)
            : base(owner, callback, adjustPaneCursor, isAnimation, slideAnimation, ActionPaneButtonID.ResizeButton)
        {
            // Save reports ResizeButton through the base.
            ViewModelCommands = new ActionPaneResizeSettingViewCommandModel(this);
        }

        public ActionPaneResizeSettingViewCommandModel ViewModelCommands { get; private set; }
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneConvertSettingViewModel : ActionPaneSettingViewModel
    {
        public ActionPaneConvertSettingViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation)
            : base(owner, callback, adjustPaneCursor, isAnimation, slideAnimation, ActionPaneButtonID.ConvertPhotosButton)
        {
            // Save reports ConvertPhotosButton through the base.
            ViewModelCommands = new ActionPaneConvertSettingViewCommandModel(this);
        }

        public ActionPaneConvertSettingViewCommandModel ViewModelCommands { get; private set; }
    }

    /// <summary>
    /// The encryption page: the method starts as the host reports it; Save hands the chosen method
    /// to the host (it then encrypts with it).
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneEncryptSettingViewModel : ActionPaneSettingViewModel
    {
        /// <summary>
        /// Method as an int, in the host's own numbering; this page passes it through without
        /// checking its range.
        /// </summary>
        private int _encryptionMethod;

        public ActionPaneEncryptSettingViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation)
            : base(owner, callback, adjustPaneCursor, isAnimation, slideAnimation, ActionPaneButtonID.EncryptButton)
        {
            // Read from the host once, at construction; later changes on the host side are not
            // picked up by an open page.
            _encryptionMethod = callback.OnActionEncryptionMethodEnable();
            ViewModelCommands = new ActionPaneEncryptSettingViewCommandModel(this);
        }

        public ActionPaneEncryptSettingViewCommandModel ViewModelCommands { get; private set; }

        public int EncryptionMethod
        {
            get { return _encryptionMethod; }
            set
            {
                _encryptionMethod = value;
                // The notification lets the bound method selector follow a value set in code.
                Notify("EncryptionMethod");
            }
        }

        /// <summary>
        /// This replaces the base Save, so the host gets OnActionEncryptionMethodChange with
        /// EncryptionMethodSaveButton and the current method, not OnActionButtonClick with
        /// EncryptButton.
        /// </summary>
        public override void ClickSaveButtonAction()
        {
            _callback.OnActionEncryptionMethodChange(ActionPaneButtonID.EncryptionMethodSaveButton, _encryptionMethod);
            ClickBackButtonAction();
        }
    }

    /// <summary>
    /// The watermark page: the font button picks the watermark's font.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneWatermarkSettingViewModel : ActionPaneSettingViewModel
    {
        /// <summary>
        /// Initial font, shown preselected the first time the dialog opens.
        /// </summary>
        private string _fontName = "Arial";

        public ActionPaneWatermarkSettingViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation)
            : base(owner, callback, adjustPaneCursor, isAnimation, slideAnimation, ActionPaneButtonID.WatermarkButton)
        {
            ViewModelCommands = new ActionPaneWatermarkSettingViewCommandModel(this);
        }

        public ActionPaneWatermarkSettingViewCommandModel ViewModelCommands { get; private set; }

        public string FontName
        {
            get { return _fontName; }
            set
            {
                _fontName = value;
                Notify("FontName");
            }
        }

        public void ClickFontButtonAction()
        {
            // The dialog opens on the current name at size 12. The size only seeds the dialog,
            // because only the chosen font's Name is kept. The using block disposes the dialog
            // after it closes.
            using (var dialog = new System.Windows.Forms.FontDialog { Font = new System.Drawing.Font(_fontName, 12) })
            {
                // Wrapping the host's handle makes the dialog modal to the host window. Cancel
                // leaves FontName unchanged.
                if (dialog.ShowDialog(new Win32Window(_owner)) == System.Windows.Forms.DialogResult.OK)
                    FontName = dialog.Font.Name;
            }
        }
    }

    /// <summary>
    /// The remove-personal-data page: remove all properties, or only the checked ones of the list
    /// (checking one chooses that); Select all checks every property, or clears them when all are
    /// checked. Save with neither warns and stays.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneRemoveSettingViewModel : ActionPaneSettingViewModel
    {
        /// <summary>
        /// Starts true, so Save removes every property until a property box is checked or Select
        /// all checks them.
        /// </summary>
        private bool _isRemoveAll = true;

        public ActionPaneRemoveSettingViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation,
            Action<bool, EventHandler, bool> slideAnimation, IEnumerable<string> propertyNames)
            : base(owner, callback, adjustPaneCursor, isAnimation, slideAnimation, ActionPaneButtonID.RemovePeronalDataButton)
        {
            // One unchecked entry per given name, in the given order and with duplicates kept; a
            // null sequence throws in Select.
            Properties = new ObservableCollection<RemoveProperty>(propertyNames.Select(name => new RemoveProperty { Name = name }));
            ViewModelCommands = new ActionPaneRemoveSettingViewCommandModel(this);
        }

        public ActionPaneRemoveSettingViewCommandModel ViewModelCommands { get; private set; }

        public ObservableCollection<RemoveProperty> Properties { get; private set; }

        public bool IsRemoveAll
        {
            get { return _isRemoveAll; }
            set
            {
                _isRemoveAll = value;
                Notify("IsRemoveAll");
            }
        }

        /// <summary>
        /// Only checking a box switches remove-all off. Unchecking leaves it off, so the user can
        /// end with no box checked and remove-all false, which Save then refuses.
        /// </summary>
        public void ClickCheckBoxAction(object parameter)
        {
            var property = parameter as RemoveProperty;
            if (property != null && property.IsChecked)
                IsRemoveAll = false;
        }

        public void ClickSelecteAllButtonAction()
        {
            // check is true when at least one box is clear. With 3 properties and 2 checked, all 3
            // get checked; with all 3 checked, all are cleared and IsRemoveAll is left as it was.
            // An empty list gives false and changes nothing.
            bool check = Properties.Any(property => !property.IsChecked);
            foreach (var property in Properties)
                property.IsChecked = check;
            if (check)
                IsRemoveAll = false;
        }

        public override void ClickSaveButtonAction()
        {
            // Warns and keeps the page open; the base Save (host call, then back) runs only when
            // remove-all is on or at least one property is checked.
            if (!IsRemoveAll && !Properties.Any(property => property.IsChecked))
                FlatMessageWindows.DisplayWarningMessage(_owner, CloudStoragePickerPaneUI.Properties.Resources.WARNING_REMOVE_SETTING_NO_SELECTION);
            else
                base.ClickSaveButtonAction();
        }

        [Obfuscation(Exclude = true, ApplyToMembers = true)]
        public class RemoveProperty : ViewModelBase
        {
            /// <summary>
            /// Checked state of one property; its setter notifies so the check boxes follow Select
            /// all.
            /// </summary>
            private bool _isChecked;

            /// <summary>
            /// Plain property with no notification; it is set once from the host's name list.
            /// </summary>
            public string Name { get; set; }

            public bool IsChecked
            {
                get { return _isChecked; }
                set
                {
                    _isChecked = value;
                    Notify("IsChecked");
                }
            }
        }
    }
}
