namespace Vellavel.IxsaLia.Infrastructure.Models.ContractModels
{
    /// <summary>
    /// 合约（股票、指数等）。
    /// </summary>
    public interface IContent
    {
        /// <summary>
        /// 证券代码，如 "600000"。
        /// </summary>
        string Symbol { get; }

        /// <summary>
        /// 证券名称。
        /// </summary>
        string ContractName { get; }

        /// <summary>
        /// 市场代码："SH"（上海）、"SZ"（深圳）、"BJ"（北京）等。
        /// </summary>
        string Market { get; }
    }
}
