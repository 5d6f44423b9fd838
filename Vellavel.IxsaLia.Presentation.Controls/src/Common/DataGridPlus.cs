/*
 * Fetches a DataGrid cell by row and column index, and scrolls first when virtualization has not
 * yet generated that row or cell.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Vellavel.IxsaLia.Infrastructure.Utilities;

namespace Vellavel.IxsaLia.Presentation.Controls.Common
{
    public static class DataGridPlus
    {
        /// <summary>
        /// 取第 row 行第 column 列的单元格；行或列未生成（虚拟化）时先滚动到它；取不到返回 null
        /// </summary>
        public static DataGridCell GetCell(DataGrid grid, int row, int column)
        {
            if (row < 0 || row >= grid.Items.Count || column < 0 || column >= grid.Columns.Count)
            {
                return null;
            }
            // ContainerFromIndex is null for rows not generated yet, and ScrollIntoView plus
            // UpdateLayout builds the row synchronously. If the row is still missing,
            // FindVisualChild gets null and the method returns null.
            var rowContainer = grid.ItemContainerGenerator.ContainerFromIndex(row) as DataGridRow;
            if (rowContainer == null)
            {
                grid.ScrollIntoView(grid.Items[row]);
                grid.UpdateLayout();
                rowContainer = grid.ItemContainerGenerator.ContainerFromIndex(row) as DataGridRow;
            }
            var presenter = Utility.FindVisualChild<DataGridCellsPresenter>(rowContainer);
            if (presenter == null)
            {
                return null;
            }
            var cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
            if (cell == null)
            {
                // Scrolls to the column, but no layout pass follows, so the retry can still find
                // no cell and return null.
                grid.ScrollIntoView(rowContainer.Item, grid.Columns[column]);
                cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
            }
            return cell;
        }
    }
}
