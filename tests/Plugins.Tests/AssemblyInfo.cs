using Xunit;

// The tests listen on DFPluginModule.Instance's events, which every plug-in reports to.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
