using System;
using System.Diagnostics;
using System.IO;
using MyGym.Tests.Jobs;
using Xunit;

namespace MyGym.Tests.Start
{
    /// <summary>
    /// The program's start as the README runs it: the Player stand-in builds the loader scene,
    /// the application context runs the start-up chain, loads City1 and launches the game; at
    /// quit the game writes its save, which the next start loads.
    /// </summary>
    [Collection("Game")]
    public class StartTests
    {
        [Fact]
        public void FirstStartQuitsWithASaveThatTheSecondStartLoads()
        {
            var data = Path.Combine(Path.GetTempPath(), "mygym-start-" + Guid.NewGuid().ToString("N"));
            try
            {
                // Level 5 through the debug panel (its level-up taps).
                var first = Play(data, "frames 450", "GUIRoot.dbgView.gameObject.SetActive true", "tap BtnAddExpToLevel", "tap BtnAddExpToLevel", "tap BtnAddExpToLevel", "tap BtnAddExpToLevel", "quit");
                // First start: no save and no client yet, so the initial sequence prepares a save.
                int connected = first.IndexOf("Loading step 'Connected'", StringComparison.Ordinal);
                int scene = first.IndexOf("Loading step 'LoadingScene'", StringComparison.Ordinal);
                int launch = first.IndexOf("Loading step 'Launching'", StringComparison.Ordinal);
                // LaunchGameCommand applied the save, switched the game state to Game and
                // dispatched GameStarted; only then does the sequence go on to the next command,
                // which waits for the rooms to be built.
                int game = first.IndexOf("GlobalState = Game", StringComparison.Ordinal);
                int next = first.IndexOf("Loading step 'BuildingRooms'", StringComparison.Ordinal);
                Assert.True(connected >= 0 && scene > connected && launch > scene && game > launch && next > game, first);
                Assert.DoesNotContain("Loading step 'Downloading'", first);
                // Quit paused the game, which saved at once.
                var save = Path.Combine(data, "save.dat");
                Assert.True(File.Exists(save), first);
                var written = File.GetLastWriteTimeUtc(save);

                // Today's bonus claimed, level 8's new daily quest is a video-ad quest, which lets go
                // of the ads manager (kept across scene loads) at quit.
                var second = Play(data, "frames 450", "tap DailyBonusHudButton", "tap item_0", "GUIRoot.dbgView.gameObject.SetActive true", "tap BtnAddExpToLevel", "tap BtnAddExpToLevel", "tap BtnAddExpToLevel", "tap btnClose", "WindowRequestSignal GymCustomize", "frames 30", "quit");
                Assert.DoesNotContain("VideoAdDailyQuest.Unsubscribe", second);
                Assert.DoesNotContain("GymPaintingMode.CleanUp", second);
                // Second start: the usual sequence reads the local and remote saves, and the game
                // is launched from the save (the news it kept come back) and saves again at quit.
                int downloaded = second.IndexOf("Loading step 'Downloaded'", StringComparison.Ordinal);
                int loaded = second.IndexOf("adding to loaded news", StringComparison.Ordinal);
                int started = second.IndexOf("GlobalState = Game", StringComparison.Ordinal);
                Assert.True(downloaded >= 0 && loaded > downloaded && started > loaded, second);
                Assert.True(File.GetLastWriteTimeUtc(save) > written, second);
            }
            finally
            {
                if (Directory.Exists(data)) Directory.Delete(data, true);
                if (Directory.Exists(data + ".cache")) Directory.Delete(data + ".cache", true);
            }
        }

        /// <summary>The Player run with its data in data (its cache beside it), on the lines given (by default 450 frames, then quit); its output.</summary>
        internal static string Play(string data, params string[] lines)
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "MyGym.sln")))
                dir = dir.Parent;
            var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(dir.FullName, "stubs", "Player", "bin", "Debug", "net10.0", "Player.dll")}\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            start.Environment["MYGYM_PERSISTENT_DATA_PATH"] = data;
            start.Environment["MYGYM_CACHE_PATH"] = data + ".cache";
            using var player = Process.Start(start);
            var errors = player.StandardError.ReadToEndAsync();
            foreach (var line in lines.Length > 0 ? lines : new[] { "frames 450", "quit" })
                player.StandardInput.WriteLine(line);
            player.StandardInput.Close();
            var output = player.StandardOutput.ReadToEnd();
            Assert.True(player.WaitForExit(120000));
            return output + errors.Result;
        }
    }
}
