using Xunit;

// The front stand-in's model and the WCF hosts are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
