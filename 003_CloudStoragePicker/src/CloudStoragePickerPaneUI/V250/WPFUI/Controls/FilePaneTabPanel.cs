/*
 * Lays tab items out in one row and shrinks them to fit the width in TabControlWidth, after
 * reserving room for the tab control's scroll buttons. Measuring first sizes every child with
 * unlimited width, counting each one as at least the minimum tab width. If the total fits, the
 * children keep their natural sizes. Otherwise every tab is cut to the minimum, or the recursive
 * helper scales the tabs down in proportion. Arranging then places the children left to right,
 * using the widths that measuring left in DesiredSize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    internal class FilePaneTabPanel : TabPanel
    {
        /// <summary>
        /// Registered without metadata, so its default is 0. Unless the owner sets it, measuring
        /// takes the negative-space branch.
        /// </summary>
        public static readonly DependencyProperty TabControlWidthProperty = DependencyProperty.Register("TabControlWidth", typeof(double), typeof(FilePaneTabPanel));
        public double TabControlWidth
        {
            get { return (double)GetValue(TabControlWidthProperty); }
            set { SetValue(TabControlWidthProperty, value); }
        }

        //TabControl的左右翻页按钮占的宽度
        private const double TabControlButtonWidth = 24;

        /// <summary>
        /// Floor width for every tab, applied both when summing widths in measure and when
        /// arranging.
        /// </summary>
        private const double TabItemMinWidth = 76;

        //量出需要的宽度，忽略剩余空间
        protected override Size MeasureOverride(Size constraint)
        {
            double requestedWidth = 0;

            foreach (UIElement item in InternalChildren)
            {
                // Unlimited width makes DesiredSize report each tab's natural width.
                item.Measure(new Size(double.PositiveInfinity, constraint.Height));
                requestedWidth += Math.Max(item.DesiredSize.Width, TabItemMinWidth);
            }
            
            // For example, a TabControlWidth of 400 leaves 376 for tabs.
            double availableWidth = TabControlWidth - TabControlButtonWidth;
            if (availableWidth < 0)
            {
                // The control is narrower than the buttons, so the whole control width is reported
                // and the children are not measured again.
                return new Size(TabControlWidth, constraint.Height);
            }
            else if (requestedWidth > availableWidth)
            {
                // For example, 5 tabs need 5 × 76 = 380 > 376, so every tab is measured at the
                // minimum and the reported width can exceed the available width.
                if (TabItemMinWidth * InternalChildren.Count > availableWidth)
                {
                    requestedWidth = 0;
                    foreach (UIElement item in InternalChildren)
                    {
                        item.Measure(new Size(TabItemMinWidth, constraint.Height));
                        requestedWidth += Math.Max(item.DesiredSize.Width, TabItemMinWidth);
                    }
                }
                else
                {
                    // Sorting ascending by effective width lets the helper test the narrowest tabs
                    // against the minimum first.
                    List<UIElement> uiElements = new List<UIElement>(InternalChildren.Cast<UIElement>());
                    uiElements.Sort((x, y) =>
                    {
                        if (x == null && y == null)
                        {
                            return 0;
                        }
                        if (x == null)
                        {
                            return -1;
                        }
                        if (y == null)
                        {
                            return 1;
                        }
                        return Math.Max(x.DesiredSize.Width, TabItemMinWidth).CompareTo(Math.Max(y.DesiredSize.Width, TabItemMinWidth));
                    });
                    AdjusTabItemsWidthWithRatio(uiElements, availableWidth, requestedWidth, constraint.Height, 0);
                    // Sums the DesiredSize values that the helper's new measurements produced.
                    requestedWidth = uiElements.Sum(element => { return Math.Max(element.DesiredSize.Width, TabItemMinWidth); });
                }
                return new Size(requestedWidth, constraint.Height);
            }
            else
            {
                return new Size(Math.Min(requestedWidth, availableWidth), constraint.Height);
            }
        }
        /// <summary>
        /// Scales all remaining tabs by leftWidth/totalWidth once the smallest one stays above the
        /// minimum, because the list is sorted and the rest are wider; otherwise it pins that tab
        /// at the minimum and recurses with the rest. Trace for 300 available and tabs of 60, 100
        /// and 200 (total 376): 60 × 0.80 &lt; 76 pins it; 100 × (224/300) &lt; 76 pins it; 200 ×
        /// (148/200) = 148 gives 76 + 76 + 148 = 300.
        /// </summary>
        private void AdjusTabItemsWidthWithRatio(List<UIElement> uiElements, double leftWidth, double totalWidth, double tabItemHeight, int index)
        {
            double currentWidthRatio = leftWidth / totalWidth;
            if (uiElements[index].DesiredSize.Width * currentWidthRatio > TabItemMinWidth)
            {
                for (int i = index; i < uiElements.Count; i++)
                {
                    uiElements[i].Measure(new Size(Math.Max(uiElements[i].DesiredSize.Width * currentWidthRatio, TabItemMinWidth), tabItemHeight));
                }
            }
            else
            {
                double pinnedWidth = Math.Max(uiElements[index].DesiredSize.Width, TabItemMinWidth);
                uiElements[index].Measure(new Size(TabItemMinWidth, tabItemHeight));
                index++;
                if (index < uiElements.Count)
                {
                    AdjusTabItemsWidthWithRatio(uiElements, leftWidth - TabItemMinWidth, totalWidth - pinnedWidth, tabItemHeight, index);
                }
            }
        }

        //布局
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            double totalWidth = 0;
            foreach (UIElement item in InternalChildren)
            {
                // Uses the same minimum floor as measure so positions match the summed widths; the
                // height is each child's own desired height.
                double itemWidth = Math.Max(item.DesiredSize.Width, TabItemMinWidth);
                Rect itemRect = new Rect(totalWidth, 0, itemWidth, item.DesiredSize.Height);
                item.Arrange(itemRect);

                totalWidth += itemWidth;
            }
            return arrangeSize;
        }
    }
}
