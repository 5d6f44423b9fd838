namespace Vellavel.IxsaLia.Presentation.ViewModels.Common
{
    /// <summary>
    /// 弹出窗口的ViewModel
    /// </summary>
    public class PopWinViewModel
    {
        /// <summary>
        /// 窗口标题
        /// </summary>
        public string WinTitle { get; set; }
    }
}
