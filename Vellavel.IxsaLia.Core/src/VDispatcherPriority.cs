namespace Vellavel.IxsaLia.Core
{
    /// <summary>
    /// Priority of work queued on the UI thread through <see cref="IMainDispatcher"/>. The numbers are
    /// those of WPF's DispatcherPriority, so an adapter can cast.
    /// </summary>
    public enum VDispatcherPriority
    {
        Background = 4,
        Normal = 9
    }
}
