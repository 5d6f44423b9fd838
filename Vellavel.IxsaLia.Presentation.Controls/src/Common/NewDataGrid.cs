using System.Windows.Controls;

namespace Vellavel.IxsaLia.Presentation.Controls.Common
{
    /// <summary>
    /// 行情表格
    /// </summary>
    public class NewDataGrid : DataGrid
    {
        /// <summary>
        /// 多个视图含同一表格时，由主表格驱动数据推送，其它表格只接收数据
        /// </summary>
        public bool IsMasterGrid { get; set; } = true;

        /// <summary>
        /// 第 row 行的第一个单元格
        /// </summary>
        public DataGridCell GetCell(int row)
        {
            return DataGridPlus.GetCell(this, row, 0);
        }
    }
}
