namespace Vellavel.IxsaLia.Infrastructure.Events.Base
{
    /// <summary>
    /// Thread on which a subscriber receives a published payload.
    /// </summary>
    public enum ThreadOption
    {
        /// <summary>
        /// At once, on the thread that publishes.
        /// </summary>
        PublisherThread,
        /// <summary>
        /// Queued on the UI thread through ServiceManager.MainDispatcher.
        /// </summary>
        UIThread
    }
}
