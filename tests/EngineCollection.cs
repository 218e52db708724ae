using Xunit;

// Tests that drive the engine stand-in share its static state, so they run one at a time.
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection { }
