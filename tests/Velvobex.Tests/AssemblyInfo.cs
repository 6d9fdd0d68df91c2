// The app's tests render against an in-process server and wait on renders: run the classes one at a
// time so they do not compete for the machine (CI may have two cores).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
