/*
 * Plain data holders for the quantitative platform screens, covering saved strategies, comparison
 * and scoring results, backtest curves and the server's factor options. The only behaviour is
 * MyStrategyItem.ParametersText, which formats its parameter dictionary for display. The comparer
 * wraps each StrategyOption in a StrategyOptionItemVM, turns the selected values into
 * FactorCondition objects, and gets StockItem rows back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vellavel.IxsaLia.Infrastructure.Models.ContractModels;

namespace Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels
{
    /// <summary>
    /// 我的策略的一行：策略（SignCode）用在“品种+周期”上，带参数。
    /// </summary>
    public class MyStrategyItem
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string SignCode { get; set; }
        public string Symbol { get; set; }
        public string ContractName { get; set; }
        public string Period { get; set; }
        /// <summary>
        /// 1 策略比较器，2 策略评分器（与同步策略的 Type 相同）。
        /// </summary>
        public int StrategyType { get; set; }
        /// <summary>
        /// May be null; ParametersText then returns an empty string instead of throwing.
        /// </summary>
        public Dictionary<string, string> Parameters { get; set; }
        public int StrategyStairViewLevel { get; set; }
        public bool StrategyIsMaster { get; set; }

        /// <summary>
        /// 参数的显示文本，如 "MA=20"。
        /// </summary>
        public string ParametersText
        {
            // Each pair becomes Key=Value, and the pairs are joined with a comma and a space in
            // the dictionary's enumeration order. For example, MA mapped to 20 and N mapped to 5
            // give "MA=20, N=5", and an empty dictionary gives an empty string.
            get { return Parameters == null ? string.Empty : string.Join(", ", Parameters.Select(p => p.Key + "=" + p.Value)); }
        }
    }

    /// <summary>
    /// 股票；比较结果还带区间涨跌幅（UpDownRateData，0.05 即 5%）。
    /// </summary>
    public class StockItem : IContent
    {
        public string Symbol { get; set; }
        public string ContractName { get; set; }
        public string Market { get; set; }
        public double UpDownRateData { get; set; }
    }

    /// <summary>
    /// 可选的对比基准指数。
    /// </summary>
    public class CompareIndexItem
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// 策略评分器的一行：策略在所选股票和区间上的收益。
    /// </summary>
    public class StrategyScoreItem
    {
        public string SignCode { get; set; }
        public string Name { get; set; }
        public double ReturnRate { get; set; }
        public double FinalCapital { get; set; }
    }

    /// <summary>
    /// 回测：策略与基准的净值曲线（起点为 1）和区间收益。
    /// </summary>
    public class BacktestResult
    {
        public string SignCode { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
        public string ContractName { get; set; }
        public double ReturnRate { get; set; }
        public double BenchmarkReturnRate { get; set; }
        /// <summary>
        /// One entry per date, each holding the strategy and benchmark values for that day, so both
        /// curves share one time axis.
        /// </summary>
        public List<BacktestPoint> Points { get; set; }
    }

    public class BacktestPoint
    {
        public DateTime Date { get; set; }
        public double Value { get; set; }
        public double BenchmarkValue { get; set; }
    }

    /// <summary>
    /// 策略比较器的一个因子选项（服务端定义）。
    /// </summary>
    public class StrategyOption
    {
        public string Code { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// 1 浮层，2 对话框，3 搜索窗口。
        /// </summary>
        public int PopupType { get; set; }
        public bool IsPopup { get; set; }
        public bool IsMultiple { get; set; }
        public bool IsSelectStock { get; set; }
        /// <summary>
        /// Top-level choices; an entry with Children is a group whose selectable values sit below
        /// it, possibly several levels down.
        /// </summary>
        public StrategyOptionExItem[] ExItems { get; set; }
    }

    /// <summary>
    /// 因子选项下的一个可选值；有 Children 时是分组；IsCustom 的一项由用户输入值。
    /// </summary>
    public class StrategyOptionExItem
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public bool IsCustom { get; set; }
        public StrategyOptionExItem[] Children { get; set; }
    }

    /// <summary>
    /// 比较条件：股票的因子值须是 Values 之一。
    /// </summary>
    public class FactorCondition
    {
        public string Code { get; set; }
        /// <summary>
        /// The comparer sets this to an added factor's SelectedValues list itself, the same object
        /// rather than a copy.
        /// </summary>
        public List<string> Values { get; set; }
    }
}
