/*
 * Implements IStrategyDataService over a QuantitativePlatformApi. Each method issues one GET or
 * POST with a path and, where needed, escaped query values or an anonymous body object. Tasks are
 * returned without awaiting or catching, so server errors reach the awaiting caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Vellavel.IxsaLia.DataManager.Apis;

namespace Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels.Services
{
    /// <summary>
    /// 经 HTTP 调用量化平台服务端。
    /// </summary>
    public class StrategyDataService : IStrategyDataService
    {
        /// <summary>
        /// 服务端地址的设置（环境变量）。
        /// </summary>
        public const string ServerUrlSetting = "VELLAVEL_SERVER_URL";

        /// <summary>
        /// Last fallback for the server address.
        /// </summary>
        public const string DefaultServerUrl = "http://localhost:5080/";

        private readonly QuantitativePlatformApi _api;

        /// <param name="serverUrl">服务端地址；为 null 时取设置 VELLAVEL_SERVER_URL，未设置时为 http://localhost:5080/</param>
        public StrategyDataService(string serverUrl = null)
        {
            // Precedence is the explicit argument, then the environment variable named by
            // ServerUrlSetting, then DefaultServerUrl. An empty string is not null, so passed as
            // the argument it wins.
            _api = new QuantitativePlatformApi(serverUrl ?? Environment.GetEnvironmentVariable(ServerUrlSetting) ?? DefaultServerUrl);
        }

        public Task<List<MyStrategyItem>> GetMyStrategiesAsync()
        {
            return _api.GetAsync<List<MyStrategyItem>>("api/strategies");
        }

        public Task<MyStrategyItem> SaveStrategyAsync(string signCode, int strategyType)
        {
            // Saving posts to the same path the list is read from.
            return _api.PostAsync<MyStrategyItem>("api/strategies", new { SignCode = signCode, StrategyType = strategyType });
        }

        public Task<MyStrategyItem> SyncStrategyAsync(long strategyId, Dictionary<string, string> parameters)
        {
            return _api.PostAsync<MyStrategyItem>("api/strategies/sync", new { Id = strategyId, Parameters = parameters });
        }

        public Task<List<StockItem>> SearchStocksAsync(string keyword)
        {
            // A null keyword becomes an empty query value instead of raising an EscapeDataString
            // exception.
            return _api.GetAsync<List<StockItem>>("api/stocks?keyword=" + Uri.EscapeDataString(keyword ?? string.Empty));
        }

        public Task<List<CompareIndexItem>> GetCompareIndexesAsync()
        {
            return _api.GetAsync<List<CompareIndexItem>>("api/indexes");
        }

        public Task<List<StrategyScoreItem>> GetStrategyScoresAsync(string symbol, DateTime begin, DateTime end, double capital)
        {
            // InvariantCulture keeps the date separators and the capital's decimal point
            // independent of locale, and the dates carry no time. Example: capital 100000.5 is
            // sent as 100000.5, never as 100000,5.
            return _api.GetAsync<List<StrategyScoreItem>>(string.Format(CultureInfo.InvariantCulture,
                "api/scores?symbol={0}&begin={1:yyyy-MM-dd}&end={2:yyyy-MM-dd}&capital={3}", Uri.EscapeDataString(symbol), begin, end, capital));
        }

        public Task<BacktestResult> GetBacktestAsync(string signCode, string benchmarkName)
        {
            // No culture is passed, which makes no difference because both arguments are already
            // strings.
            return _api.GetAsync<BacktestResult>(string.Format("api/backtest?signCode={0}&benchmark={1}",
                Uri.EscapeDataString(signCode), Uri.EscapeDataString(benchmarkName)));
        }

        public Task<List<StrategyOption>> GetStrategyOptionsAsync()
        {
            return _api.GetAsync<List<StrategyOption>>("api/options");
        }

        public Task<List<string>> SearchOptionValuesAsync(string optionCode, string keyword)
        {
            // Only keyword gets the null-to-empty fallback; optionCode is escaped as given.
            return _api.GetAsync<List<string>>(string.Format("api/options/values?code={0}&keyword={1}",
                Uri.EscapeDataString(optionCode), Uri.EscapeDataString(keyword ?? string.Empty)));
        }

        public Task<List<StockItem>> CompareStocksAsync(IEnumerable<FactorCondition> factors, DateTime? begin, DateTime? end)
        {
            // Null dates are sent as null, which the interface defines as using all quotes.
            return _api.PostAsync<List<StockItem>>("api/compare", new { Factors = factors, Begin = begin, End = end });
        }

        public Task<TradingState> GetTradingStateAsync()
        {
            return _api.GetAsync<TradingState>("api/trading");
        }
    }
}
