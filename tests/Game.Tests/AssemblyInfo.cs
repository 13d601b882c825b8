// The game is full of static singletons: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
