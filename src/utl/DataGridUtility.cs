using System.Windows.Controls;
using System.Windows.Input;

namespace DTDR_Next.utl
{
    /// <summary>
    /// DataGrid の行選択・スクロール・フォーカス
    /// </summary>
    public static class DataGridUtility
    {
        /// <summary>
        /// 最後の行を選択して表示し、フォーカスを当てる
        /// </summary>
        public static void FocusAndScrollToLastItem(DataGrid dataGrid)
        {
            FocusAndScrollToItem(dataGrid, dataGrid.Items.Count - 1);
        }

        /// <summary>
        /// index 行を選択して表示し、フォーカスを当てる
        /// </summary>
        public static void FocusAndScrollToItem(DataGrid dataGrid, int index)
        {
            if (index < 0 || dataGrid.Items.Count <= index)
            {
                return;
            }
            object item = dataGrid.Items[index];
            dataGrid.SelectedItem = item;
            dataGrid.ScrollIntoView(item);
            dataGrid.UpdateLayout();
            if (dataGrid.ItemContainerGenerator.ContainerFromIndex(index) is DataGridRow row)
            {
                row.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// 選択中の行が見えるようにスクロールする
        /// </summary>
        public static void ScrollToSelectedCell(DataGrid dataGrid)
        {
            if (dataGrid.SelectedItem != null)
            {
                dataGrid.ScrollIntoView(dataGrid.SelectedItem);
            }
        }

        /// <summary>
        /// セルにフォーカスを当てる
        /// </summary>
        public static void SetFocusToCell(DataGridCellInfo cellInfo)
        {
            if (cellInfo.Column?.GetCellContent(cellInfo.Item)?.Parent is DataGridCell cell)
            {
                cell.Focus();
            }
        }
    }
}
