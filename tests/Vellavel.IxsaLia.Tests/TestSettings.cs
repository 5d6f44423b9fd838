using Xunit;

// The tests share static state (ServiceManager.MainDispatcher, the event aggregator, ResourceStrings' cache),
// so they run one class at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
