using System.Diagnostics;
using System.IO;

namespace Tests
{
    using Assert = Xunit.Assert;
    using Xunit;

    public class BootTests
    {
        /// <summary>
        /// The start as `dotnet run --project example` runs it, in its own process, since the boot
        /// makes the game's singletons for good: update check, profile, GameManager, first level.
        /// </summary>
        [Fact]
        public void BootRunsFromBuildLoaderToTheFirstLevel()
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(System.AppContext.BaseDirectory, "Example.dll") + "\"");
            start.RedirectStandardOutput = true;
            start.UseShellExecute = false;
            // A first run: no saved data yet.
            string home = Path.Combine(Path.GetTempPath(), "boot-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            start.Environment["HOME"] = home;
            using (Process example = Process.Start(start))
            {
                string output = example.StandardOutput.ReadToEnd();
                Assert.True(example.WaitForExit(180000));

                Assert.Equal(0, example.ExitCode);
                Assert.Contains("EventTrackerManager: started", output);
                // The update check's first request got the stand-in's answer, which bears no maker's signature.
                Assert.Contains("Undefined answer type: InvalidSignature", output);
                Assert.Contains("cutscene level 'cs01'", output);
            }
            Directory.Delete(home, true);
        }
    }
}
