using System.Collections.ObjectModel;
using Vellavel.IxsaLia.Infrastructure.Models.ContractModels;
using Vellavel.IxsaLia.Presentation.ViewModels.CenterContentViews.Base;

namespace Vellavel.IxsaLia.Presentation.ViewModels.CenterContentViews.OptionalModule
{
    /// <summary>
    /// 自选股表格的ViewModel
    /// </summary>
    public class OptionalStockViewModel : DataGridViewModelBase
    {
        /// <summary>
        /// 自选股，按用户排的顺序
        /// </summary>
        public ObservableCollection<IContent> Stocks { get; } = new ObservableCollection<IContent>();

        /// <summary>
        /// 拖动改变顺序（表格拖放时调用）
        /// </summary>
        public void MoveTo(int oldIndex, int newIndex)
        {
            Stocks.Move(oldIndex, newIndex);
        }
    }
}
