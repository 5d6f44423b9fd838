using Vellavel.IxsaLia.Infrastructure.Models.ContractModels;

namespace Vellavel.IxsaLia.Infrastructure.Interfaces.Services
{
    /// <summary>
    /// 界面服务（客户端实现并注册）：当前合约与提示信息。
    /// </summary>
    public interface IUiService
    {
        /// <summary>
        /// 当前合约。
        /// </summary>
        IContent CurrentContract { get; set; }

        /// <summary>
        /// 向用户显示一条提示。
        /// </summary>
        void ShowEx(string message);
    }
}
