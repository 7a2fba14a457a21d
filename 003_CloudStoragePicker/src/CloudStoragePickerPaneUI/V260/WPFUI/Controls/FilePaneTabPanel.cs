/*
 * Lays out the tabs of a tab strip in one row that has to fit inside TabControlWidth minus 24
 * units kept for a button. MeasureOverride measures each tab at unlimited width, treating 76 as
 * every tab's minimum. If the row is too wide, it either forces all tabs to the minimum or shrinks
 * them in proportion through AdjusTabItemsWidthWithRatio. ArrangeOverride then places tabs left to
 * right, using the same minimum-floored widths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls {
    internal class FilePaneTabPanel : TabPanel {
        private const double TabControlButtonWidth = 24d;
        private const double TabItemMinWidth = 76d;

        /// <summary>
        /// The width is registered with default metadata, so changing it does not by itself start a
        /// new measure.
        /// </summary>
        public double TabControlWidth {
            get => (double)GetValue(TabControlWidthProperty);
            set { SetValue(TabControlWidthProperty, value); }
        }

        public static readonly DependencyProperty TabControlWidthProperty = DependencyProperty.Register(
            "TabControlWidth",
            typeof(double),
            typeof(FilePaneTabPanel));

        protected override Size MeasureOverride(Size constraint) {
            double totalWidth = 0;
            foreach (UIElement uiElement in InternalChildren) {
                uiElement.Measure(new Size(double.PositiveInfinity, constraint.Height));
                totalWidth += Math.Max(uiElement.DesiredSize.Width, TabItemMinWidth);
            }

            // When this is negative, the panel claims the whole TabControlWidth and keeps the
            // unconstrained measurements.
            var leftWidth = TabControlWidth - TabControlButtonWidth;
            if (leftWidth < 0) {
                return new Size(TabControlWidth, constraint.Height);
            } else {
                if (totalWidth > leftWidth) {
                    // If even minimum-width tabs cannot fit, for example four tabs needing 304
                    // against 300, each is measured at 76 and the row overflows.
                    if ((TabItemMinWidth * InternalChildren.Count) > leftWidth) {
                        totalWidth = 0;
                        foreach (UIElement uiElement in InternalChildren) {
                            uiElement.Measure(new Size(TabItemMinWidth, constraint.Height));
                            totalWidth += Math.Max(uiElement.DesiredSize.Width, TabItemMinWidth);
                        }
                    } else {
                        // Sorting narrowest first lets the recursive pass pin small tabs at the
                        // minimum before scaling wider ones; null entries sort first.
                        var list = new List<UIElement>(InternalChildren.Cast<UIElement>());
                        list.Sort((x, y) => {
                            if (x == null && y == null) {
                                return 0;
                            }

                            if (x == null) {
                                return -1;
                            }

                            if (y == null) {
                                return 1;
                            }

                            var xWidth = Math.Max(x.DesiredSize.Width, TabItemMinWidth);
                            return xWidth.CompareTo(Math.Max(y.DesiredSize.Width, TabItemMinWidth));
                        });
                        AdjusTabItemsWidthWithRatio(list, leftWidth, totalWidth, constraint.Height, 0);
                        totalWidth = list.Sum(element => Math.Max(element.DesiredSize.Width, TabItemMinWidth));
                    }
                    return new Size(totalWidth, constraint.Height);
                } else {
                    return new Size(Math.Min(totalWidth, leftWidth), constraint.Height);
                }
            }
        }

        /// <summary>
        /// Scales tabs from index onward by leftWidth/totalWidth; a tab that would drop below 76 is
        /// pinned there, its width leaves both budgets, and the rest are retried. Example:
        /// leftWidth 300 and tabs of 50, 200 and 250 (526 after the floor) give ratio 0.57, so 50
        /// is pinned at 76. Then 224/450 scales the others to about 99.6 and 124.4, totalling 300.
        /// </summary>
        private void AdjusTabItemsWidthWithRatio(
            List<UIElement> uiElements,
            double leftWidth,
            double totalWidth,
            double tabItemHeight,
            int index) {
            var ratio = leftWidth / totalWidth;
            if ((uiElements[index].DesiredSize.Width * ratio) > TabItemMinWidth) {
                for (var i = index; i < uiElements.Count; i++) {
                    uiElements[i].Measure(new Size(Math.Max(uiElements[i].DesiredSize.Width * ratio, TabItemMinWidth), tabItemHeight));
                }
            } else {
                var pinnedWidth = Math.Max(uiElements[index].DesiredSize.Width, TabItemMinWidth);
                uiElements[index].Measure(new Size(TabItemMinWidth, tabItemHeight));
                if ((++index) < uiElements.Count) {
                    AdjusTabItemsWidthWithRatio(
                        uiElements,
                        leftWidth - TabItemMinWidth,
                        totalWidth - pinnedWidth,
                        tabItemHeight,
                        index);
                }
            }
        }

        protected override Size ArrangeOverride(Size arrangeSize) {
            double offset = 0;
            foreach (UIElement uiElement in InternalChildren) {
                // This uses the same floor as measure, so a tab measured below 76 still gets 76
                // and the offsets match the measured total.
                var itemWidth = Math.Max(uiElement.DesiredSize.Width, TabItemMinWidth);
                uiElement.Arrange(new Rect(offset, 0, itemWidth, uiElement.DesiredSize.Height));
                offset += itemWidth;
            }

            return arrangeSize;
        }
    }
}
