using Xunit;

// the game keeps its state in statics (ENGINE_GLOBALS, the stand-in's pads, guide and screen): tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]
