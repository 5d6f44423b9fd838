using System.Collections.Generic;

namespace Vellavel.IxsaLia.Infrastructure.Models.WebResponseModels.QuantitativePlatform
{
    /// <summary>
    /// 同步策略 JSON，例如
    /// {"Type":1,"Strategies":[{"Symbol":"600000","Period":"日线","Parameters":{"MA":"20"}}]}
    /// （属性名不区分大小写）。
    /// </summary>
    public class SyncStrategyJsonModel
    {
        /// <summary>
        /// 1 = 策略比较器，2 = 策略评分器。
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 要同步的策略，按顺序处理。
        /// </summary>
        public List<SyncStrategyItem> Strategies { get; set; }
    }
}
