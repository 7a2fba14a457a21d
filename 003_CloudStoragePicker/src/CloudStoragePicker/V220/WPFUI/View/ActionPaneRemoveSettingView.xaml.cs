/*
 * Code-behind for the remove settings pane. Besides the usual view model, scroll viewer and focus
 * wiring, it builds a property list from this view's own resources: each entry whose key holds a
 * fixed prefix becomes a name and number pair. The list is sorted by name and given to the view
 * model at construction.
 */
namespace CloudStoragePicker.V220.WPFUI.View
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;

    using CloudStoragePicker.V220.WPFUI.Controls;
    using CloudStoragePicker.V220.WPFUI.ViewModel;

    /// <summary>
    /// Defines the <see cref="ActionPaneRemoveSettingView" />
    /// </summary>
    public partial class ActionPaneRemoveSettingView : ViewBase
    {
        /// <summary>
        /// Marks the resource keys to collect; once it is removed, the rest of the key must be an
        /// integer.
        /// </summary>
        private static string PropertyKeyName = "RMPDPropertyName_";

        public ActionPaneRemoveSettingView()
        {
            this.InitializeComponent();
        }

        public void InitDataContext(ISlideScrollBarNotifier slidScrollBarNotifier, IntPtr owner,  bool isAnimation, ToggleSlider ConvertButton = null)
        {
            // The property list is built before the view model exists, so this view's resources
            // must already be loaded, as InitializeComponent does in the constructor.
            ActionPaneRemoveSettingViewModel viewModel = new ActionPaneRemoveSettingViewModel(owner, this.AdjustPaneCursor, isAnimation, this.SlideAnimation, GetPropertyList());
            this.DataContext = viewModel;
            this.ActionPaneRemoveScrollViewer.Init(this, slidScrollBarNotifier);
        }

        private List<KeyValuePair<string, int>> GetPropertyList()
        {
            var list = new List<KeyValuePair<string, int>>();

            // Cast<string> needs every key in this dictionary to be a string, and Contains matches
            // the prefix anywhere in the key.
            foreach (string key in this.Resources.Keys.Cast<string>().Where(x => x.Contains(PropertyKeyName)))
            {
                // Each matching resource must be a string; all double-quote characters are
                // stripped from it.
                string value = (string)this.Resources[key];
                value = value.Replace(@"""", "");
                // For example, the key RMPDPropertyName_3 with the value "Author" in quotes yields
                // the pair (Author, 3); a non-numeric remainder makes Convert.ToInt32 throw.
                int valueKey = Convert.ToInt32(key.Replace(PropertyKeyName, ""));
                list.Add(new KeyValuePair<string, int>(value, valueKey));
            }

            // Sorted by display text, not by number, so the numbers can come out in any order.
            return list.OrderBy(x => x.Key).ToList();
        }

        #region View Animation
        protected override void AdjustPaneCursor(bool enable)
        {
            base.AdjustPaneCursor(enable);

            // Locks every remove option while the view model keeps the pane disabled.
            this.RemoveSettingGrid.IsEnabled = enable;

            if (enable)
            {
                IKeyboardInputSink keyboardInputSink = PresentationSource.FromVisual(this) as IKeyboardInputSink;
                if (keyboardInputSink != null)
                {
                    // When the pane is enabled again, focus goes back to the first tab stop, if a
                    // presentation source exists.
                    keyboardInputSink.TabInto(new TraversalRequest(FocusNavigationDirection.First));
                }
            }
        }
        #endregion

        private void ActionPaneRemoveSettingViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            ActionPaneViewModelBase viewModelBase = this.DataContext as ActionPaneViewModelBase;
            if (viewModelBase != null)
            {
                // Skipped when DataContext is not an ActionPaneViewModelBase.
                viewModelBase.NavigationService = this.NavigationService;

                // Windowsタブ移動フォーカスが画面にないとタブ移動が利かない
                ((IKeyboardInputSink)PresentationSource.FromVisual(this)).TabInto(new TraversalRequest(FocusNavigationDirection.First));
            }
        }

        private void SlideAnimation(bool isAnimated, EventHandler navigateToActionPaneRootPageAction, bool isSlideIn)
        {
            // Resolves to the grid-specific overload, with the remove settings grid as the target.
            this.SlideAnimation(isAnimated, navigateToActionPaneRootPageAction, isSlideIn, this.RemoveSettingGrid);
        }
    }
}
