using Xunit;

// The engine, the container and the singletons are process-wide, as in Unity: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
