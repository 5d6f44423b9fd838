/*
 * Classifies contracts by market code and symbol prefix: IsAStock takes the market
 * case-insensitively and checks the symbol's leading digits, while IsBJMarket compares a market
 * string to BJ ignoring case.
 */
using System;
using Vellavel.IxsaLia.Infrastructure.Models.ContractModels;

namespace Vellavel.IxsaLia.Infrastructure.Extensions
{
    /// <summary>
    /// 合约判断。
    /// </summary>
    public static class Extension
    {
        /// <summary>
        /// A 股：上海 6 开头、深圳 00/30 开头、北京（899 开头的指数除外）的代码。
        /// </summary>
        public static bool IsAStock(IContent content)
        {
            // A null content or an empty symbol returns false before the market is read.
            var symbol = content?.Symbol;
            if (string.IsNullOrEmpty(symbol))
            {
                return false;
            }
            switch (content.Market?.ToUpperInvariant())
            {
                case "SH":
                    return symbol.StartsWith("6", StringComparison.Ordinal);
                case "SZ":
                    return symbol.StartsWith("00", StringComparison.Ordinal) || symbol.StartsWith("30", StringComparison.Ordinal);
                case "BJ":
                    // Any BJ symbol counts unless it starts with 899; for example, 430047 returns
                    // true and 899050 returns false.
                    return !symbol.StartsWith("899", StringComparison.Ordinal);
                default:
                    return false;
            }
        }

        /// <summary>
        /// 北京证券交易所。
        /// </summary>
        public static bool IsBJMarket(string market)
        {
            return string.Equals(market, "BJ", StringComparison.OrdinalIgnoreCase);
        }
    }
}
