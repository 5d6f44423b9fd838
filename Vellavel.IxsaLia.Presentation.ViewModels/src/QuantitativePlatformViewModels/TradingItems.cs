/*
 * Row types for the quantitative trading views (log lines, orders and positions), plus
 * TradingState, which carries one server reply holding all three lists. All are settable
 * properties without logic, so any formatting or calculation happens where they are filled or
 * shown.
 */
using System.Collections.Generic;

namespace Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels
{
    /// <summary>
    /// 量化交易日志的一行。
    /// </summary>
    public class TradingLogItem
    {
        /// <summary>
        /// Time is plain text here, so these types do no date parsing or formatting.
        /// </summary>
        public string Time { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
    }

    /// <summary>
    /// 量化交易委托的一行；表格列与属性同序，反馈（Feedback）为第 12 列。
    /// </summary>
    public class TradingOrderItem
    {
        public string OrderId { get; set; }
        public string Time { get; set; }
        public string Symbol { get; set; }
        public string ContractName { get; set; }
        public string Direction { get; set; }
        public double Price { get; set; }
        public int Quantity { get; set; }
        public int FilledQuantity { get; set; }
        public string Status { get; set; }
        public string StrategyName { get; set; }
        public string Period { get; set; }
        public string Feedback { get; set; }
    }

    /// <summary>
    /// 量化交易持仓的一行。
    /// </summary>
    public class TradingPositionItem
    {
        public string Symbol { get; set; }
        public string ContractName { get; set; }
        public int Quantity { get; set; }
        public double CostPrice { get; set; }
        public double LastPrice { get; set; }
        /// <summary>
        /// Stored as received; it is not computed here from the prices and quantity.
        /// </summary>
        public double Profit { get; set; }
    }

    /// <summary>
    /// 服务端一次返回的交易状态：日志（只追加）、委托、持仓。
    /// </summary>
    public class TradingState
    {
        public List<TradingLogItem> Logs { get; set; }
        public List<TradingOrderItem> Orders { get; set; }
        public List<TradingPositionItem> Positions { get; set; }
    }
}
