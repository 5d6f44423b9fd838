namespace Vellavel.IxsaLia.Infrastructure.Models.WebResponseModels.Trend
{
    /// <summary>
    /// K线的一根 bar（走势接口返回），K线图组的 bar 类型。
    /// </summary>
    public class BaseKLineBar
    {
    }
}
