// The engine stand-in keeps one scene and one frame loop for the whole process.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
