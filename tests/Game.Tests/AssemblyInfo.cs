using Xunit;

// The game keeps static singletons: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
