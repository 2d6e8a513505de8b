/*
 * Sends a crash report end to end against a local GameHttpServer. The constructor points
 * HTTPServer.Utils.ServerUrl at that server, and Dispose puts the old address back and stops the
 * server. The test writes a crash log beside the running program, installs an IGCrashReporter and
 * runs frames until a .sent file appears. It then checks that the server stored a log holding both
 * the file's text and device information.
 */
using System;
using System.IO;
using System.Threading;
using Servers.Http;
using UnityEngine;
using Xunit;

namespace Tests
{
    using Assert = Xunit.Assert;

    /// <summary>
    /// xUnit runs the classes of one collection one after another, so this class and DebugMenuTests
    /// never change the shared static server address at the same time.
    /// </summary>
    [Collection("HTTPServer.Utils.ServerUrl")]
    public class CrashReportTests : IDisposable
    {
        private readonly GameHttpServer m_server = new GameHttpServer();
        /// <summary>
        /// Read when the instance is built, before the constructor overwrites the address, so
        /// Dispose can restore it; xUnit builds a new instance for each test.
        /// </summary>
        private readonly string m_previousUrl = HTTPServer.Utils.ServerUrl;

        public CrashReportTests()
        {
            IGCryptoUtils.Init();
            // The profile is loaded first, as at the game's start, so the address it keeps does not
            // replace the stand-in's during the test.
            SingletonGameObject<Profile>.Instance.GetCurrentSettings();
            m_server.Start();
            HTTPServer.Utils.ServerUrl = m_server.Url;
        }

        public void Dispose()
        {
            HTTPServer.Utils.ServerUrl = m_previousUrl;
            m_server.Stop();
        }

        [Fact]
        public void NewCrashReportIsSentWithTheDeviceInfoAndMarkedSent()
        {
            // The test relies on the reporter finding a file named after the running program's
            // full path with this player, number and time suffix.
            string path = Path.GetFullPath(Environment.GetCommandLineArgs()[0]) + "_player_5_crash_report_2026-01-01 00.00.00.txt";
            File.WriteAllText(path, "boom\n");
            // The scene's reporter takes the place of a plain one an earlier start made.
            SingletonGameObject<CrashReporter>.FreeInstance();
            UnityEngine.Application.RunFrame();
            new GameObject("CrashReportTests").AddComponent<IGCrashReporter>();

            SingletonGameObject<CrashReporter>.Instance.CheckForNewCrashLogs();
            DateTime limit = DateTime.UtcNow.AddSeconds(20);
            // Polls for up to 20 seconds and runs a frame on each pass. A timeout is not an error
            // here; the assert after the loop turns it into a failure.
            while (!File.Exists(path + ".sent") && DateTime.UtcNow < limit)
            {
                UnityEngine.Application.RunFrame();
                Thread.Sleep(2);
            }
            // Freed before the asserts, so a failing assert still leaves no scene reporter behind
            // for later tests.
            SingletonGameObject<CrashReporter>.FreeInstance();

            Assert.True(File.Exists(path + ".sent"));
            // Removes the marker so a later run starts without it.
            File.Delete(path + ".sent");
            lock (m_server.Store.Lock)
            {
                // Both parts must be in one stored log, which shows the device data travelled with
                // the crash text.
                Assert.Contains(m_server.Store.CrashLogs, log => log.Contains("boom") && log.Contains("DeviceInfo"));
            }
        }
    }
}
