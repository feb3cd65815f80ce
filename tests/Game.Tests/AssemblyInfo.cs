// The Unity engine stand-in keeps its state in static members (frame loop, scenes, PlayerPrefs):
// test classes must not run in parallel.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
