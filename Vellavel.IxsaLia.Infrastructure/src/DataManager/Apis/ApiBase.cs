using Vellavel.IxsaLia.Core;
using Vellavel.IxsaLia.Infrastructure.Interfaces.Services;

namespace Vellavel.IxsaLia.DataManager.Apis
{
    /// <summary>
    /// 数据接口的基类；UiService 供各处取当前合约和显示提示。
    /// </summary>
    public abstract class ApiBase
    {
        private static IUiService _uiService;

        /// <summary>
        /// The service set here, else the IUiService registered with ServiceManager.
        /// </summary>
        public static IUiService UiService
        {
            get { return _uiService ?? ServiceManager.Instance.GetService<IUiService>(); }
            set { _uiService = value; }
        }
    }
}
