using Xunit;

// The simulator's clock and event list are process-wide and the programs write into the
// current folder, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
