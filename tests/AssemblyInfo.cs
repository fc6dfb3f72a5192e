using Xunit;

// The framework keeps global state (registered commands, one graphics device per process), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
