using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels.Services
{
    /// <summary>
    /// 量化平台的数据：我的策略、评分、回测、因子比较和量化交易状态。失败时抛出异常（含服务端的说明）。
    /// </summary>
    public interface IStrategyDataService
    {
        Task<List<MyStrategyItem>> GetMyStrategiesAsync();

        /// <summary>
        /// 把回测过的策略存入我的策略。
        /// </summary>
        Task<MyStrategyItem> SaveStrategyAsync(string signCode, int strategyType);

        /// <summary>
        /// 把同步来的参数写到我的策略 strategyId 上。
        /// </summary>
        Task<MyStrategyItem> SyncStrategyAsync(long strategyId, Dictionary<string, string> parameters);

        /// <summary>
        /// 代码或名称含 keyword 的股票。
        /// </summary>
        Task<List<StockItem>> SearchStocksAsync(string keyword);

        Task<List<CompareIndexItem>> GetCompareIndexesAsync();

        /// <summary>
        /// 各策略在股票 symbol 上、[begin, end] 区间内以 capital 起步的收益，高者在前。
        /// </summary>
        Task<List<StrategyScoreItem>> GetStrategyScoresAsync(string symbol, DateTime begin, DateTime end, double capital);

        Task<BacktestResult> GetBacktestAsync(string signCode, string benchmarkName);

        Task<List<StrategyOption>> GetStrategyOptionsAsync();

        /// <summary>
        /// 因子 optionCode 含 keyword 的取值。
        /// </summary>
        Task<List<string>> SearchOptionValuesAsync(string optionCode, string keyword);

        /// <summary>
        /// 满足全部条件的股票及其区间涨跌幅；不给日期时用全部行情。
        /// </summary>
        Task<List<StockItem>> CompareStocksAsync(IEnumerable<FactorCondition> factors, DateTime? begin, DateTime? end);

        Task<TradingState> GetTradingStateAsync();
    }
}
