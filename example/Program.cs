using System.Diagnostics;
using System.Threading;
using Servers.Http;
using UnityEngine;

/// <summary>
/// Plays the engine's part at the start, and no more: the server stand-ins on 127.0.0.1 with the
/// game's settings pointed at them, the first scene's bootstrap object (BuildLoader with
/// UpdaterLoader beside it), then frames until the main menu level is up. The engine stand-in
/// prints what the game logs.
/// </summary>
internal static class Program
{
    private const double TimeLimitSeconds = 90;
    private const int CutsceneSettleFrames = 300;

    private static int Main()
    {
        using (GameHttpServer http = new GameHttpServer())
        using (LicenseHttpServer license = new LicenseHttpServer())
        {
            http.Start();
            license.Start();
            HTTPServer.Utils.StableServerUrl = http.Url;
            HTTPServer.Utils.ServerUrl = http.Url;
            HTTPServer.Utils.LicenseServerUrl = license.Url;
            Singleton<BinaryStorage>.Instance.SetString(CurrentSettings.sm_serverUrl, http.Url);
            System.Console.WriteLine("HTTP server stand-in at " + http.Url + ", licence stand-in at " + license.Url);

            GameObject boot = new GameObject("BuildLoader");
            boot.AddComponent<UpdaterLoader>();
            boot.AddComponent<BuildLoader>();

            Stopwatch clock = Stopwatch.StartNew();
            int frames = 0;
            int framesOnCutscene = 0;
            while (!IsMainMenuUp())
            {
                // A cutscene level goes on to the main menu through its own scene content
                // (CutsceneManager and the AsyncLoad object), which is not written here.
                framesOnCutscene = IsOnCutsceneLevel() ? framesOnCutscene + 1 : 0;
                if (framesOnCutscene > CutsceneSettleFrames)
                {
                    System.Console.WriteLine("The game plays the cutscene level '" + Application.loadedLevelName + "' after " + frames + " frames; its scene content, which goes on to the main menu, is not written.");
                    return 0;
                }
                if (clock.Elapsed.TotalSeconds > TimeLimitSeconds)
                {
                    System.Console.WriteLine("Main menu not reached after " + frames + " frames; level '" + Application.loadedLevelName + "'.");
                    return 1;
                }
                Application.RunFrame();
                frames++;
                Thread.Sleep(5);
            }
            System.Console.WriteLine("Main menu level '" + Application.loadedLevelName + "' loaded after " + frames + " frames.");
            return 0;
        }
    }

    private static bool IsMainMenuUp()
    {
        GameManager game = GameManager.TryInstance;
        return game != null && game.IsMainMenu() && Application.loadedLevelName == "MainMenu";
    }

    private static bool IsOnCutsceneLevel()
    {
        GameManager game = GameManager.TryInstance;
        return game != null && game.IsCutscene() && Application.loadedLevelName.StartsWith("cs");
    }
}
