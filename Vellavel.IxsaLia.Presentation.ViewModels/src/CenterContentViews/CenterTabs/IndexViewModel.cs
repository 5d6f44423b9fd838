using Vellavel.IxsaLia.Presentation.ViewModels.CenterContentViews.Base;

namespace Vellavel.IxsaLia.Presentation.ViewModels.CenterContentViews.CenterTabs
{
    /// <summary>
    /// 指数页的表格ViewModel（指数表格显示全部列）
    /// </summary>
    public class IndexViewModel : DataGridViewModelBase
    {
    }
}
