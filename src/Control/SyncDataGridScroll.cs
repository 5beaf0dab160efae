/*
 * Keeps several scroll viewers at one offset along a single axis: when one of them scrolls, the
 * others are moved to its vertical or horizontal offset. The viewers are passed in directly or
 * found by searching each DataGrid's visual tree. Each viewer gets a ScrollChanged handler and its
 * input index in Tag, and the handler uses that Tag to skip the sender.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DTDR_Next.Control
{
    public class SyncDataGridScroll
    {
        /// <summary>
        /// Holds only the non-null viewers, while each Tag keeps the index from the input list, so
        /// the stored indices can have gaps.
        /// </summary>
        private List<ScrollViewer> ScrollViewerList;
        private Orientation _Orientation;

        public SyncDataGridScroll(List<DataGrid> dataGridList, Orientation orientation = Orientation.Vertical)
        {
            ScrollViewerList = new List<ScrollViewer>();
            for (int i = 0; i < dataGridList.Count; i++)
            {
                var dataGrid = dataGridList[i];
                var scrollViewer = GetScrollViewer(dataGrid);
                if (scrollViewer != null)
                {
                    scrollViewer.ScrollChanged += ScrollChanged;
                    // Overwrites any Tag the viewer already had.
                    scrollViewer.Tag = i;
                    ScrollViewerList.Add(scrollViewer); 
                }
            }
            _Orientation = orientation;
        }
        public SyncDataGridScroll(List<ScrollViewer> scrollViewerList, Orientation orientation = Orientation.Vertical)
        {
            ScrollViewerList = new List<ScrollViewer>();
            for (int i = 0; i < scrollViewerList.Count; i++)
            {
                var scrollViewer = scrollViewerList[i];
                if (scrollViewer != null)
                {
                    scrollViewer.ScrollChanged += ScrollChanged;
                    scrollViewer.Tag = i;
                    ScrollViewerList.Add(scrollViewer);
                }
            }
            _Orientation = orientation;
        }

        /// <summary>
        /// Searches the visual tree depth-first and returns the first ScrollViewer it finds, or
        /// null. A grid with no visual children yet yields null and is left out of the syncing.
        /// </summary>
        private ScrollViewer GetScrollViewer(FrameworkElement element)
        {
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i) as FrameworkElement;
                if (child != null)
                {
                    if (child is ScrollViewer)
                    {
                        return child as ScrollViewer;
                    }
                    child = GetScrollViewer(child);
                    if (child != null)
                    {
                        return child as ScrollViewer;
                    }
                }
            }
            return null;
        }
        private void ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null)
            {
                var currentOffset = GetOffset(scrollViewer);
                foreach (var other in ScrollViewerList)
                {
                    // Tag is an object, so != compares references. Each viewer holds its own boxed
                    // index, so only the sender itself is skipped.
                    if (other.Tag != scrollViewer.Tag)
                    {
                        Scroll(currentOffset, other);
                    }
                }
            }
        }
        private void Scroll(double offset, ScrollViewer item)
        {
            // The constructor fixes the axis once, and GetOffset reads the same axis that is
            // written here.
            if (_Orientation == Orientation.Vertical)
            {
                item.ScrollToVerticalOffset(offset);
            }
            else
            {
                item.ScrollToHorizontalOffset(offset);
            }
        }
        private double GetOffset(ScrollViewer viewer)
        {
            return _Orientation == Orientation.Vertical ? viewer.VerticalOffset : viewer.HorizontalOffset;
        }
    }
}
