// The engine stand-in is one process-wide world, so tests take turns.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
