using Xunit;

// The grid's factories, theme and platform are shared by every grid in the process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
