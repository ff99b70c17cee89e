using System;
using System.Diagnostics;
using System.IO;
using MyGym.Tests.Jobs;
using Xunit;

namespace MyGym.Tests.Start
{
    /// <summary>
    /// The program's start as the README runs it: the Player stand-in builds the loader scene,
    /// the application context runs the start-up chain, loads City1 and launches the game.
    /// </summary>
    [Collection("Game")]
    public class StartTests
    {
        [Fact]
        public void FirstStartRunsTheChainFromTheLoaderToTheGame()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "MyGym.sln")))
                dir = dir.Parent;
            var data = Path.Combine(Path.GetTempPath(), "mygym-start-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(dir.FullName, "stubs", "Player", "bin", "Debug", "net10.0", "Player.dll")}\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            start.Environment["MYGYM_PERSISTENT_DATA_PATH"] = data;
            try
            {
                using var player = Process.Start(start);
                var errors = player.StandardError.ReadToEndAsync();
                player.StandardInput.WriteLine("frames 450");
                player.StandardInput.WriteLine("quit");
                player.StandardInput.Close();
                var output = player.StandardOutput.ReadToEnd();
                Assert.True(player.WaitForExit(120000));

                // First start: no save and no client yet, so the initial sequence prepares a save.
                int connected = output.IndexOf("Loading step 'Connected'", StringComparison.Ordinal);
                int scene = output.IndexOf("Loading step 'LoadingScene'", StringComparison.Ordinal);
                int launch = output.IndexOf("Loading step 'Launching'", StringComparison.Ordinal);
                // LaunchGameCommand applied the save, switched the game state to Game and
                // dispatched GameStarted; only then does the sequence go on to the next command,
                // which waits for the rooms to be built.
                int game = output.IndexOf("GlobalState = Game", StringComparison.Ordinal);
                int next = output.IndexOf("Loading step 'BuildingRooms'", StringComparison.Ordinal);
                Assert.True(connected >= 0 && scene > connected && launch > scene && game > launch && next > game, output + errors.Result);
            }
            finally
            {
                if (Directory.Exists(data)) Directory.Delete(data, true);
            }
        }
    }
}
