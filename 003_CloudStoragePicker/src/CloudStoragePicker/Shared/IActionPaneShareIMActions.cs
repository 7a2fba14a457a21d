using System.Windows.Controls;

namespace CloudStoragePicker
{
    /// <summary>
    /// What the share-to-IM page's commands (V240's first-commit ActionPaneShareIMViewCommandModel) run on
    /// its view model; the IM share view models of V215, V225, V230 and V240 implement it, so they use that
    /// one command model.
    /// </summary>
    public interface IActionPaneShareIMActions
    {
        void ClickBackButtonAction();

        void ClickShareButtonAction();

        void ChangeServiceCheckBoxAction(CheckBox checkBox, ListBox contactListBox);

        void ChangeContactCheckBoxAction();

        void SpaceKeyDownAction();
    }
}
