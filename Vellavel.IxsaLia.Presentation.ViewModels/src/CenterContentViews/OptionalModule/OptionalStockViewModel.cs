/*
 * Adds reordering to the watch-list grid: MoveTo moves a row within Rows by index, raising a Move
 * change for bound views.
 */
using Vellavel.IxsaLia.Presentation.ViewModels.CenterContentViews.Base;

namespace Vellavel.IxsaLia.Presentation.ViewModels.CenterContentViews.OptionalModule
{
    /// <summary>
    /// 自选股表格的ViewModel（Rows 按用户排的顺序）
    /// </summary>
    public class OptionalStockViewModel : DataGridViewModelBase
    {
        /// <summary>
        /// 拖动改变顺序（表格拖放时调用）
        /// </summary>
        public void MoveTo(int oldIndex, int newIndex)
        {
            Rows.Move(oldIndex, newIndex);
        }
    }
}
