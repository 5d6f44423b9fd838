/*
 * Payload asking the view to open backtest analysis for one strategy code and type.
 */
namespace Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels
{
    /// <summary>
    /// 请求打开回测分析：策略代码与策略类型（1 策略比较器，2 策略评分器）。
    /// </summary>
    public class BacktestViewEventArgs
    {
        public string SignCode { get; set; }
        public int StrategyType { get; set; }
    }
}
