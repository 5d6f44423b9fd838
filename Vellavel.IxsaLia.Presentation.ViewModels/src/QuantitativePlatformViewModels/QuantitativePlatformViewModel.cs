namespace Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels
{
    /// <summary>
    /// 量化平台页（主 Tab 与侧边栏）的数据上下文；各子页有自己的视图模型，这里没有状态。
    /// </summary>
    public class QuantitativePlatformViewModel
    {
    }
}
