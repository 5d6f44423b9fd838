/*
 * Shows a captioned message box queued on the application dispatcher, owned by the main window
 * when one exists.
 */
using System;
using System.Windows;

namespace Vellavel.IxsaLia.Presentation.ViewModels.Common.Dialog
{
    /// <summary>
    /// 以消息框显示提示：在界面线程上弹出，归属主窗口（若已有）。
    /// </summary>
    public class DialogManager : IDialogManager
    {
        public void ShowMessage(string message)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // MainWindow is read when the queued action runs, not when ShowMessage was called.
                var owner = Application.Current.MainWindow;
                if (owner != null)
                {
                    MessageBox.Show(owner, message, "提示");
                }
                else
                {
                    MessageBox.Show(message, "提示");
                }
            }));
        }
    }
}
