using Xunit;

// The preferences stand-in keeps one store for the whole process, which the tests share.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
