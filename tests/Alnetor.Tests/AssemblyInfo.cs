using Xunit;

// the app keeps its IoC container and database access in statics, as on a device: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]
