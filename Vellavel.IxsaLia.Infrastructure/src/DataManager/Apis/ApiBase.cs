using Vellavel.IxsaLia.Infrastructure.Interfaces.Services;

namespace Vellavel.IxsaLia.DataManager.Apis
{
    /// <summary>
    /// 数据接口的基类；UiService 供各处取当前合约和显示提示。
    /// </summary>
    public abstract class ApiBase
    {
        /// <summary>
        /// 客户端启动时设置
        /// </summary>
        public static IUiService UiService { get; set; }
    }
}
