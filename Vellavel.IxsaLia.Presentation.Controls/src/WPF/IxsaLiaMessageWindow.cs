using System.Windows;

namespace Vellavel.IxsaLia.Presentation.Controls.WPF
{
    /// <summary>
    /// 客户端的消息窗口（WebPageViewer 以别名 MessageBox 引用）
    /// </summary>
    public class IxsaLiaMessageWindow : Window
    {
    }
}
