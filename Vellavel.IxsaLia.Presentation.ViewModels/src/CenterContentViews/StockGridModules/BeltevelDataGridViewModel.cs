/*
 * Grid view model that adds a module name, the visible row window and a multi-selection list to
 * the shared selection handling.
 */
using System.Collections.ObjectModel;
using Vellavel.IxsaLia.Presentation.ViewModels.CenterContentViews.Base;

namespace Vellavel.IxsaLia.Presentation.ViewModels.CenterContentViews.StockGridModules
{
    /// <summary>
    /// 综合个股、增仓分析、基金等表格的ViewModel
    /// </summary>
    public class BeltevelDataGridViewModel : DataGridViewModelBase
    {
        public BeltevelDataGridViewModel(string nameSpace)
        {
            NameSpace = nameSpace;
        }

        /// <summary>
        /// 表格所属的模块，如 "FundQuotation"（基金）
        /// </summary>
        public string NameSpace { get; }

        /// <summary>
        /// 可见区域第一行的下标
        /// </summary>
        public int VisibleBeginIndex { get; set; }

        /// <summary>
        /// 可见区域的行数
        /// </summary>
        public int VisibleCount { get; private set; }

        /// <summary>
        /// 全部选中的行（多选）
        /// </summary>
        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        /// <summary>
        /// The count is set only here, while VisibleBeginIndex is set directly; together they mark
        /// the visible rows, so begin 40 with count 20 covers rows 40 to 59.
        /// </summary>
        public void SetScrollBarVisibleCount(int count)
        {
            VisibleCount = count;
        }
    }
}
