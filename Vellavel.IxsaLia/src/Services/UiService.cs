/*
 * Holds the current contract for other code to read and set, and shows a message in a box owned by
 * the application's main window.
 */
using System.Windows;
using Vellavel.IxsaLia.Infrastructure.Interfaces.Services;
using Vellavel.IxsaLia.Infrastructure.Models.ContractModels;

namespace Vellavel.IxsaLia.Services
{
    /// <summary>
    /// 客户端的界面服务：当前合约与提示
    /// </summary>
    public class UiService : IUiService
    {
        public IContent CurrentContract { get; set; }

        public void ShowEx(string message)
        {
            MessageBox.Show(Application.Current.MainWindow, message);
        }
    }
}
