/*
 * Builds, but does not show, a WPF popup window from a PopWinViewModel's title plus caller-chosen
 * content, sizing, owner, resize mode and taskbar options.
 */
using System.Windows;

namespace Vellavel.IxsaLia.Presentation.ViewModels.Common
{
    public static partial class UserCommon
    {
        /// <summary>
        /// 创建弹出窗口，标题取 viewModel.WinTitle；调用方设置内容后 Show 或 ShowDialog
        /// </summary>
        /// <param name="viewModel">弹窗ViewModel</param>
        /// <param name="content">窗口内容，可为 null</param>
        /// <param name="sizeToContent">true 时窗口大小随内容</param>
        /// <param name="owner">所属窗口，弹窗居中于它</param>
        /// <param name="resizeMode">缩放方式</param>
        /// <param name="showInTaskbar">是否显示在任务栏</param>
        public static Window CreatePopWindow(PopWinViewModel viewModel, object content, bool sizeToContent,
            Window owner, ResizeMode resizeMode, bool showInTaskbar)
        {
            // A null viewModel throws here. With sizeToContent false, sizing stays Manual.
            // Placement is always CenterOwner, so where the window opens depends on the owner
            // passed in.
            return new Window
            {
                Title = viewModel.WinTitle,
                Content = content,
                SizeToContent = sizeToContent ? SizeToContent.WidthAndHeight : SizeToContent.Manual,
                Owner = owner,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = resizeMode,
                ShowInTaskbar = showInTaskbar
            };
        }
    }
}
