using System.Collections.Generic;

namespace Vellavel.IxsaLia.Infrastructure.Models.WebResponseModels.QuantitativePlatform
{
    /// <summary>
    /// 同步策略中的一项：按“品种+周期”对应到我的策略，并带上同步的参数。
    /// </summary>
    public class SyncStrategyItem
    {
        /// <summary>
        /// 品种（证券代码）。
        /// </summary>
        public string Symbol { get; set; }

        /// <summary>
        /// 周期。
        /// </summary>
        public string Period { get; set; }

        /// <summary>
        /// 策略参数：参数名 → 值。
        /// </summary>
        public Dictionary<string, string> Parameters { get; set; }
    }
}
