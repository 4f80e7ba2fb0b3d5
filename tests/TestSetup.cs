using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The game keeps static singletons: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    static class TestSetup
    {
        /// <summary>Saves go to a fresh temporary folder, never the user's.</summary>
        [ModuleInitializer]
        internal static void Init()
        {
            // Each run gets a new GUID-named folder, so files left by another run are never read.
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // This must be set before anything reads the data path, which the module initializer
            // ensures by running first.
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
        }
    }
}
