using Xunit;

// The XNA stand-in keeps static state (the console, MediaPlayer, Guide, System Link), as XNA does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
