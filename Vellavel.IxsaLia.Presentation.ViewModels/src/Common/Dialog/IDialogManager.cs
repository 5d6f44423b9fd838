namespace Vellavel.IxsaLia.Presentation.ViewModels.Common.Dialog
{
    /// <summary>
    /// 视图模型向用户显示提示（不依赖 WPF）；客户端注册其实现。
    /// </summary>
    public interface IDialogManager
    {
        /// <summary>
        /// 显示一条提示，可在任意线程调用。
        /// </summary>
        void ShowMessage(string message);
    }
}
