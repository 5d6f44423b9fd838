using System.Windows.Input;
using Vellavel.IxsaLia.Infrastructure.Models.ContractModels;

namespace Vellavel.IxsaLia.Infrastructure.Models
{
    /// <summary>
    /// 搜索精灵的一条结果。
    /// </summary>
    public class SearchElfItem
    {
        /// <summary>
        /// 代码（结果列表的第一列）。
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 名称（结果列表的中间列）。
        /// </summary>
        public string Middle { get; set; }

        /// <summary>
        /// 这条结果对应的合约。
        /// </summary>
        public IContent Content { get; set; }

        /// <summary>
        /// 跳转到这条结果；参数为 [Key, Middle]。
        /// </summary>
        public ICommand GotoCommand { get; set; }
    }
}
