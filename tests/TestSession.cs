// Shared by the tests: the engine stand-in holds global state, so tests run one at a time, each on a
// fresh scene built by the player in its own save folder.
using System;
using System.IO;
using Digger.Player;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DiggerTests
{
    public static class TestSession
    {
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "digger-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>A player on a fresh save folder, with the random draws fixed.</summary>
        public static GamePlayer Start(string folder = null)
        {
            return new GamePlayer(folder ?? NewFolder(), 1);
        }

        /// <summary>A player on a second launch, so the first-launch tutorial and daily panel are out of the way.</summary>
        public static GamePlayer StartAgain()
        {
            string folder = NewFolder();
            var first = new GamePlayer(folder, 1);
            first.Run("tap buttonImage_day1");
            return Start(folder);
        }
    }
}
