/*
 * Code-behind for the removal settings page. Unlike the sibling pages, it builds its view model
 * from a list of property names read out of its own resource dictionary, together with the
 * AdjustPaneCursor and SlideAnimation callbacks that act on RemoveSettingGrid. After loading, it
 * gives the view model the page's NavigationService and focuses the first control.
 */
using CloudStoragePicker.V225.WPFUI.Controls;
using CloudStoragePicker.V225.WPFUI.ViewModel;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Navigation;
using System.Collections.Generic;
using System.Linq;
using ISlideScrollBarNotifier = CloudStoragePicker.V230.WPFUI.ISlideScrollBarNotifier;

namespace CloudStoragePicker.V225.WPFUI.View
{
    /// <summary>
    /// ActionPaneRemoveSettingView.xaml の相互作用ロジック
    /// </summary>
    public partial class ActionPaneRemoveSettingView : ViewBase
    {
        /// <summary>
        /// Prefix marking the resource entries that list properties. The text after the prefix in
        /// each key is the property's integer id.
        /// </summary>
        private static readonly string PropertyKeyName = "RMPDPropertyName_";
        public ActionPaneRemoveSettingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The ConvertButton argument is not passed on. The view model instead receives the
        /// property list built from resources.
        /// </summary>
        public void InitDataContext(ISlideScrollBarNotifier slidScrollBarNotifier,IntPtr owner, bool isAnimation, ToggleSlider ConvertButton = null)
        {
            var vm = new ActionPaneRemoveSettingViewModel(owner, AdjustPaneCursor, isAnimation, SlideAnimation, GetPropertyList());
            this.DataContext = vm;
            this.ActionPaneRemoveScrollViewer.Init(this, slidScrollBarNotifier);
        }

        /// <summary>
        /// Collects every resource whose key contains the prefix. Each string value has its quotes
        /// stripped, and the rest of the key is parsed as an integer, so a key of the form prefix
        /// plus "3" with value "\"Author\"" becomes the pair ("Author", 3). Such keys must end in
        /// an integer for Convert.ToInt32. The pairs are sorted by display text, not by id, so the
        /// list order does not depend on the dictionary's key order.
        /// </summary>
        private List<KeyValuePair<string, int>> GetPropertyList()
        {
            var result = new List<KeyValuePair<string, int>>();
            var values = this.Resources.Keys.Cast<string>().Where(x => x.Contains(PropertyKeyName));
            foreach (var key in values)
            {
                var value = (string)this.Resources[key];
                value = value.Replace("\"", "");
                var intKey = Convert.ToInt32(key.Replace(PropertyKeyName, ""));
                result.Add(new KeyValuePair<string, int>(value, intKey));
            }

            return result.OrderBy(x => x.Key).ToList();
        }

        /// <summary>
        /// Locks or unlocks RemoveSettingGrid along with the base handling. On unlock, focus moves
        /// to the first tab stop when the page has a presentation source.
        /// </summary>
        override protected void AdjustPaneCursor(bool enable)
        {
            base.AdjustPaneCursor(enable);
            RemoveSettingGrid.IsEnabled = enable;

            if (enable)
            {
                IKeyboardInputSink kis = PresentationSource.FromVisual(this) as IKeyboardInputSink;
                if (kis != null)
                {
                    kis.TabInto(new TraversalRequest(FocusNavigationDirection.First));
                }
            }
        }

        /// <summary>
        /// Acts only when InitDataContext has already set an ActionPaneViewModelBase. It hands over
        /// the NavigationService that becomes available after loading, then tabs into the first
        /// control.
        /// </summary>
        private void ActionPaneRemoveSettingViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            ActionPaneViewModelBase vm = this.DataContext as ActionPaneViewModelBase;
            if (vm != null)
            {
                vm.NavigationService = this.NavigationService;

                IKeyboardInputSink kis = PresentationSource.FromVisual(this) as IKeyboardInputSink;
                kis.TabInto(new TraversalRequest(FocusNavigationDirection.First));
            }
        }

        /// <summary>
        /// Adapter that passes RemoveSettingGrid to the base slide animation.
        /// </summary>
        private void SlideAnimation(bool isAnimated, EventHandler navigateToActionPaneRootPageAction, bool isSlideIn)
        {
            base.SlideAnimation(isAnimated, navigateToActionPaneRootPageAction, isSlideIn, RemoveSettingGrid);
        }
    }
}
