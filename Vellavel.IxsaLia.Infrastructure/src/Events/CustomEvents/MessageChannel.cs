namespace Vellavel.IxsaLia.Infrastructure.Events.CustomEvents
{
    /// <summary>
    /// Which grid a <see cref="SortEvent"/> is meant for; each grid's filter lets only its own channel
    /// through.
    /// </summary>
    public enum MessageChannel
    {
        BeltevelDataGrid,
        MarketQuote,
        _2,
        Current
    }
}
