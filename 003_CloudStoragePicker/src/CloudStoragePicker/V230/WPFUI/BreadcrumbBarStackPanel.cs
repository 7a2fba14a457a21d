/*
 * Lays out breadcrumb items in one horizontal row and, when they do not fit, hides a run of middle
 * items behind a "..." entry, always keeping the first and last items visible. Measure adds up
 * each child's natural width and, on overflow, squeezes the last child into the room left after
 * the first child and the ellipsis. Arrange computes the collapsed index range. If no ellipsis
 * child exists yet, it shows nothing and raises AddEllipseChild. Each arrange pass also rebuilds
 * the list of visible entries that the arrow methods walk to move keyboard focus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CloudStoragePicker.V230.WPFUI.Model;
using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePicker.V230.WPFUI.Model.WpfCloudFolder>;


namespace CloudStoragePicker.V230.WPFUI
{
    /// <summary>
    /// Every child must be a ListBoxItem: the ellipsis lookup and the arrange pass cast each child
    /// with as and read Content, which throws for any other element.
    /// </summary>
    [TemplatePart(Name = "PART_StackPanel", Type = typeof(StackPanel))]
    internal class BreadcrumbBarStackPanel : StackPanel
    {
        /// <summary>
        /// Bubbles up from this panel. Handlers receive a BreadcrumbBarRoutedEventArgs and must
        /// cast the args to reach Element, the child where collapsing starts.
        /// </summary>
        public static readonly RoutedEvent AddEllipseChildEvent = EventManager.RegisterRoutedEvent("AddEllipseChild", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BreadcrumbBarStackPanel));

        public event RoutedEventHandler AddEllipseChild { add { AddHandler(AddEllipseChildEvent, value); } remove { RemoveHandler(AddEllipseChildEvent, value); } }

        private void RaiseAddEllipseChildEvent(UIElement element)
        {
            var newArgs = new BreadcrumbBarRoutedEventArgs(AddEllipseChildEvent, element);
            RaiseEvent(newArgs);
        }

        /// <summary>
        /// Visible non-ellipsis children in left-to-right order, cleared and refilled by every
        /// ArrangeOverride, so focus navigation only sees what the last arrange pass laid out.
        /// </summary>
        private List<UIElement> _effectiveEntry = new List<UIElement>();

        /// <summary>
        /// Width held back from the measure constraint, so the panel never asks for more than the
        /// offered width minus 16.
        /// </summary>
        private const double ReservedWidth = 16;

        /// <summary>
        /// Moves focus one visible entry left. The loop stops at index 1, so nothing happens when
        /// the first entry has focus or no entry does.
        /// </summary>
        public void DoLeftArrow()
        {
            for (int index = _effectiveEntry.Count - 1; index > 0; index--)
            {
                if (_effectiveEntry[index].IsFocused)
                {
                    _effectiveEntry[index - 1].Focus();
                    break;
                }
            }
        }

        /// <summary>
        /// Mirror of DoLeftArrow: focus moves one entry right, and a focused last entry keeps its
        /// focus.
        /// </summary>
        public void DoRightArrow()
        {
            for (int index = 0; index < _effectiveEntry.Count - 1; index++)
            {
                if (_effectiveEntry[index].IsFocused)
                {
                    _effectiveEntry[index + 1].Focus();
                    break;
                }
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            double totalWidth = 0;
            double maxHeight = 0;

            var internalChildren = InternalChildren;

            foreach (UIElement element in internalChildren)
            {
                // Unlimited width makes DesiredSize report each child's natural width, which
                // ArrangeOverride later adds up to decide what to collapse.
                element.Measure(new Size(Double.PositiveInfinity, constraint.Height));
                totalWidth += element.DesiredSize.Width;
                maxHeight = Math.Max(maxHeight, element.DesiredSize.Height);
            }

            double adjustConstraintWidth = constraint.Width - ReservedWidth;

            // On overflow the last child may be re-measured narrower. If the first child and the
            // ellipsis alone leave no room, the full reduced width is reported.
            if (totalWidth >= adjustConstraintWidth)
            {
                if (!AdjustLastChildElementDesiredSize(internalChildren, adjustConstraintWidth, constraint.Height, ref totalWidth))
                    return new Size(adjustConstraintWidth, maxHeight);
            }

            return new Size(Math.Min(totalWidth, adjustConstraintWidth), maxHeight);
        }

        /// <summary>
        /// Shrinks only the last child, and only when an ellipsis child exists and first + ellipsis
        /// + last reach the limit. Example: limit 300, first 80, ellipsis 20, last 250 gives 350 ≥
        /// 300, so the last child is re-measured at 200 wide and totalWidth swaps its old width for
        /// the new one. Returns false when first plus ellipsis already exceed the limit.
        /// </summary>
        private bool AdjustLastChildElementDesiredSize(UIElementCollection internalChildren, double adjustConstraintWidth, double constraintHeigth, ref double totalWidth)
        {
            int count = internalChildren.Count;
            int index = GetEllipseElementIndex(internalChildren);

            if (index != -1)
            {
                var ellipseElement = internalChildren[index];
                if (internalChildren[0].DesiredSize.Width + ellipseElement.DesiredSize.Width + internalChildren[count - 1].DesiredSize.Width >= adjustConstraintWidth)
                {
                    totalWidth -= internalChildren[count - 1].DesiredSize.Width;
                    double residueWidth = adjustConstraintWidth - internalChildren[0].DesiredSize.Width - ellipseElement.DesiredSize.Width;

                    if (residueWidth < 0)
                        return false;

                    internalChildren[count - 1].Measure(new Size(residueWidth, constraintHeigth));
                    totalWidth += internalChildren[count - 1].DesiredSize.Width;
                }
            }
            return true;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var internalChildren = InternalChildren;

            double totalWidth = CaculateTotalDesiredWidth(internalChildren);

            int count = internalChildren.Count;
            int preNeedCollapsedIndex = -1;
            int postNeedCollapsedIndex = -1;
            double xPosition = 0;

            int ellipseIndex = GetEllipseElementIndex(internalChildren);
            _effectiveEntry.Clear();


            // Both indexes start at -1 and stay -1 when everything fits or there are fewer than
            // three children. Otherwise they bound an inclusive range that excludes the first and
            // last child.
            CaculateNeedCollapsedRangeIndex(totalWidth, arrangeSize.Width, ellipseIndex, ref preNeedCollapsedIndex, ref postNeedCollapsedIndex);

            // Collapsing is needed but no ellipsis child exists. Every child is arranged to a zero
            // rect and the event reports the first child to collapse, so this pass shows nothing.
            if (ellipseIndex == -1 && preNeedCollapsedIndex != -1)
            {
                foreach (UIElement element in internalChildren)
                {
                    element.Arrange(new Rect(xPosition, 0, 0, 0));
                }

                this.RaiseAddEllipseChildEvent(internalChildren[preNeedCollapsedIndex]);
            }
            else
            {
                for (int index = 0; index < count; index++)
                {
                    var element = internalChildren[index];

                    // Inside the collapsed range only the ellipsis keeps its size, and it is not
                    // added to _effectiveEntry.
                    if (preNeedCollapsedIndex != -1 && index >= preNeedCollapsedIndex && index <= postNeedCollapsedIndex)
                    {
                        if (index == ellipseIndex)
                        {
                            element.Arrange(new Rect(xPosition, 0, element.DesiredSize.Width, element.DesiredSize.Height));
                            xPosition += element.DesiredSize.Width;
                        }
                        else // hide element that in (preNeedCollapsedIndex, postNeedCollapsedIndex)
                        {
                            element.Arrange(new Rect(xPosition, 0, 0, 0));
                        }
                    }
                    else
                    {
                        element.Arrange(new Rect(xPosition, 0, element.DesiredSize.Width, element.DesiredSize.Height));
                        xPosition += element.DesiredSize.Width;

                        // An ellipsis outside the range (when nothing is collapsed) is still drawn
                        // but is left out of focus navigation.
                        if ((element as ListBoxItem).Content != CollapsedEntry)
                        {
                            _effectiveEntry.Add(element);
                        }
                    }
                }
            }
            return arrangeSize;
        }

        /// <summary>
        /// The "..." entry of the bar's version (V230's here; a version with its own entry type overrides it).
        /// </summary>
        protected virtual object CollapsedEntry
        {
            // Children are matched against this value with == on object, so they are recognised by
            // reference identity, not by equal content.
            get { return WpfNavigateEntry.CollapsedEntry; }
        }

        private double CaculateTotalDesiredWidth(UIElementCollection internalChildren)
        {
            double totalWidth = 0;

            foreach (UIElement element in internalChildren)
            {
                totalWidth += element.DesiredSize.Width;
            }
            return totalWidth;
        }

        private int GetEllipseElementIndex(UIElementCollection internalChildren)
        {
            for (int index = 0; index < internalChildren.Count; index++)
            {
                if ((internalChildren[index] as ListBoxItem).Content == CollapsedEntry)
                {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Grows the collapsed range recursively, subtracting one child's width per step until
        /// totalWidth fits or no index is left to add. The first step collapses the middle child
        /// (count / 2), or that child's neighbours when it is the ellipsis. Later steps extend both
        /// ends by one and subtract only the wider new child. Example: widths 50, 60, 70, 80, 90 in
        /// 200: collapsing index 2 leaves 280; the range then becomes 1..3 and 80 is subtracted,
        /// leaving 200, which fits.
        /// </summary>
        private void CaculateNeedCollapsedRangeIndex(double totalWidth, double availableWidth, int ellipseIndex, ref int preCollapsedIndex, ref int postCollapsedIndex)
        {
            var internalChildren = this.InternalChildren;
            int count = internalChildren.Count;
            int maxWidthIndex = -1;
            if (totalWidth > availableWidth)
            {
                if (preCollapsedIndex == -1 && postCollapsedIndex == -1)
                {
                    if (count < 3)
                        return;
                    maxWidthIndex = count / 2;
                    if (ellipseIndex != -1 && maxWidthIndex == ellipseIndex)
                    {
                        // The ellipsis sits between the first and last child, so it alone forms
                        // the range and recursion stops.
                        if ((ellipseIndex - 1) <= 0 && (ellipseIndex + 1) >= (count - 1))
                        {
                            preCollapsedIndex = maxWidthIndex;
                            postCollapsedIndex = maxWidthIndex;
                            return;
                        }
                        if ((ellipseIndex - 1) > 0)
                        {
                            preCollapsedIndex = ellipseIndex - 1;
                        }
                        if ((ellipseIndex + 1) < count - 1)
                        {
                            postCollapsedIndex = ellipseIndex + 1;
                        }
                    }
                    else
                    {
                        preCollapsedIndex = maxWidthIndex;
                        postCollapsedIndex = maxWidthIndex;
                    }
                    CaculateNeedCollapsedRangeIndex(totalWidth - internalChildren[maxWidthIndex].DesiredSize.Width, availableWidth, ellipseIndex, ref preCollapsedIndex, ref postCollapsedIndex);
                }
                else
                {
                    int preIndex = CaculatePreCollapsedIndex(ellipseIndex, preCollapsedIndex);
                    int postIndex = CaculatePostCollapsedIndex(ellipseIndex, postCollapsedIndex);

                    // Neither end can grow, so everything between the first and last child is
                    // collapsed and recursion stops.
                    if (preIndex == -1 && postIndex == -1)
                    {
                        preCollapsedIndex = 1;
                        postCollapsedIndex = count - 2;
                        return;
                    }
                    double preWidth = preIndex != -1 ? internalChildren[preIndex].DesiredSize.Width : 0;
                    double postWidth = postIndex != -1 ? internalChildren[postIndex].DesiredSize.Width : 0;
                    maxWidthIndex = preWidth >= postWidth ? preIndex : postIndex;
                    if (preIndex != -1) preCollapsedIndex = preIndex;
                    if (postIndex != -1) postCollapsedIndex = postIndex;

                    CaculateNeedCollapsedRangeIndex(totalWidth - internalChildren[maxWidthIndex].DesiredSize.Width, availableWidth, ellipseIndex, ref preCollapsedIndex, ref postCollapsedIndex);
                }
            }
        }

        /// <summary>
        /// Next index left of the range, skipping the ellipsis. It never returns 0, and returns -1
        /// when no such index exists.
        /// </summary>
        private int CaculatePreCollapsedIndex(int ellipseIndex, int preCollapsedIndex)
        {
            int preIndex = -1;
            if ((preCollapsedIndex - 1) > 0)
            {
                if ((preCollapsedIndex - 1) == ellipseIndex)
                {
                    if ((preCollapsedIndex - 2) > 0)
                    {
                        preIndex = preCollapsedIndex - 2;
                    }
                }
                else
                {
                    preIndex = preCollapsedIndex - 1;
                }
            }
            return preIndex;
        }
        private int CaculatePostCollapsedIndex(int ellipseIndex, int postCollapsedIndex)
        {
            int len = InternalChildren.Count;
            int postIndex = -1;

            // Next index right of the range, skipping the ellipsis. The > 0 test rejects an unset
            // -1, and the upper bound keeps the last child out.
            if ((postCollapsedIndex + 1) < (len - 1) && (postCollapsedIndex + 1) > 0)
            {
                if ((postCollapsedIndex + 1) == ellipseIndex)
                {
                    if ((postCollapsedIndex + 2) < (len - 1))
                    {
                        postIndex = postCollapsedIndex + 2;
                    }
                }
                else
                {
                    postIndex = postCollapsedIndex + 1;
                }
            }
            return postIndex;
        }
    }

}
