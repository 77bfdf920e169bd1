using Xunit;

// The parts keep their state in static configuration, the registry and the user's folders: run one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
