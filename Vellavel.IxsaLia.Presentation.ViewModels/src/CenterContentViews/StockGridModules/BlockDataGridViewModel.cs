using Vellavel.IxsaLia.Presentation.ViewModels.CenterContentViews.Base;

namespace Vellavel.IxsaLia.Presentation.ViewModels.CenterContentViews.StockGridModules
{
    /// <summary>
    /// 板块成分股表格的ViewModel
    /// </summary>
    public class BlockDataGridViewModel : DataGridViewModelBase
    {
    }
}
