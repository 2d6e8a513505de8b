/*
 * Runs the game's HTTP client calls (login, lite and multiplayer results, opponent and neighbour
 * lookups, storage logs) against a GameHttpServer started for each test. The constructor points
 * the static HTTPServer.Utils.ServerUrl at that server, and Dispose restores the earlier address.
 * Each request is a coroutine started on a short-lived component. Run pumps engine frames until
 * the request's callback sets a flag, or until 20 seconds pass. ServerUrl is shared static state,
 * so the class joins the xUnit collection of that name, and the other tests in that collection do
 * not run in parallel with it.
 */
using System;
using System.Collections;
using System.Threading;
using HTTPServer;
using Servers.Http;
using UnityEngine;
using Xunit;

namespace Tests
{
    using Assert = Xunit.Assert;

    /// <summary>
    /// The game's HTTP client against the server stand-in, through HTTPServer.Utils.ServerUrl.
    /// </summary>
    [Collection("HTTPServer.Utils.ServerUrl")]
    public class HttpTests : IDisposable
    {
        /// <summary>
        /// Gives Run a concrete component type to add to a GameObject, so it can call
        /// StartCoroutine; it has no behaviour of its own.
        /// </summary>
        private sealed class Host : MonoBehaviour
        {
        }

        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets its own server object,
        /// and its RequestLog and Store are not shared with other tests.
        /// </summary>
        private readonly GameHttpServer m_server = new GameHttpServer();
        /// <summary>
        /// Read in the field initializer, before the constructor overwrites the static, so Dispose
        /// can put back whatever address was in force before this test.
        /// </summary>
        private readonly string m_previousUrl = HTTPServer.Utils.ServerUrl;

        public HttpTests()
        {
            IGCryptoUtils.Init();
            m_server.Start();
            // Set after Start, so the Url read is that of the running server; every client call in
            // the test then goes to it.
            HTTPServer.Utils.ServerUrl = m_server.Url;
        }

        /// <summary>
        /// Restores the shared address before stopping the server.
        /// ServerDownComesBackAsConnectionError stops the server itself, so this Stop can run on a
        /// server that is already stopped.
        /// </summary>
        public void Dispose()
        {
            HTTPServer.Utils.ServerUrl = m_previousUrl;
            m_server.Stop();
        }

        /// <summary>
        /// Runs a request's coroutine on the engine's frames until its callback has come.
        /// </summary>
        private static void Run(IEnumerator routine, Func<bool> done)
        {
            // Each call gets a fresh host, which is destroyed afterwards; in Unity that also stops
            // the coroutine if the deadline ran out first.
            GameObject go = new GameObject("HttpTestsHost");
            go.AddComponent<Host>().StartCoroutine(routine);
            // The deadline uses the wall clock, not engine time. Each loop pass runs one frame,
            // which lets the coroutine move on, then sleeps 2 ms instead of spinning.
            DateTime limit = DateTime.UtcNow.AddSeconds(20);
            while (!done() && DateTime.UtcNow < limit)
            {
                UnityEngine.Application.RunFrame();
                Thread.Sleep(2);
            }
            UnityEngine.Object.Destroy(go);
            // Checked again after the loop, so a run that hit the 20 s limit fails here with this
            // message instead of reading an unset result later.
            Assert.True(done(), "the request's callback did not come");
        }

        /// <summary>
        /// Sends a lite result whose payload is three fixed bytes in Base64, and returns the error
        /// the callback reported. result.Value cannot throw here, because Run has already asserted
        /// that the callback set it.
        /// </summary>
        private static HTTPServer.Error SendLite(int uid, string token, int score)
        {
            HTTPServer.Error? result = null;
            Run(Multiplayer.SendLiteResultAsync(uid, token, score, Convert.ToBase64String(new byte[] { 1, 2, 3 }), e => result = e),
                () => result.HasValue);
            return result.Value;
        }

        /// <summary>
        /// The test expects AnswerError with a null item, while the server's request log shows the
        /// login endpoint was reached. The failure therefore lies in handling the answer, not in
        /// sending the request.
        /// </summary>
        [Fact]
        public void LoginAnswerWithoutTheMakersSignatureEndsInAnswerError()
        {
            bool done = false;
            HTTPServer.Error error = HTTPServer.Error.None;
            LoginParsingItem item = null;

            Run(Authentication.LoginByIDAsync(12, "secret", "device", string.Empty, string.Empty, "adv", "ven", "LinuxPlayer",
                (e, i) => { error = e; item = i; done = true; }), () => done);

            Assert.Equal(HTTPServer.Error.AnswerError, error);
            Assert.Null(item);
            Assert.Contains("multiplayer/mp_user.php?login", m_server.RequestLog);
        }

        /// <summary>
        /// Order matters. The first call for uid 21 with token-21 is accepted. The second call for
        /// the same uid differs in its token and must come back as InvalidToken, showing that the
        /// server's error code is mapped to that enum value.
        /// </summary>
        [Fact]
        public void ErrorCodeOfTheServerComesBackAsThatError()
        {
            Assert.Equal(HTTPServer.Error.None, SendLite(21, "token-21", 300));

            Assert.Equal(HTTPServer.Error.InvalidToken, SendLite(21, "another-token", 400));
        }

        [Fact]
        public void ServerDownComesBackAsConnectionError()
        {
            // The server is stopped, and the client is sent to a port that FreePort reports as
            // unused, so the request fails at connection level. Dispose still restores the address
            // and calls Stop again.
            m_server.Stop();
            HTTPServer.Utils.ServerUrl = "http://127.0.0.1:" + GameHttpServer.FreePort() + "/";

            Assert.Equal(HTTPServer.Error.ConnectionError, SendLite(22, "token-22", 100));
        }

        /// <summary>
        /// Uploads a Glory-mode timeshift run for uid 31 on the Forest level, then asks as uid 32
        /// for an opponent on the same mode and level. The answer must be uid 31's record, with the
        /// same score and the same timeline bytes. The first record for a uid is reported as a new
        /// best.
        /// </summary>
        [Fact]
        public void TimeshiftRecordIsSentAndReadBackAsOpponent()
        {
            byte[] timeline = { 9, 8, 7, 6 };
            Hashtable score = new Hashtable();
            // This 1500 is the value the opponent lookup must return as m_totalScore.
            score.Add("score", 1500);
            HTTPServer.Error? sent = null;
            bool isNewBest = false;

            Run(Multiplayer.SendMultiplayerResultAsync(31, "token-31", (int)TimeShiftManager.GameMode.Glory, GameManager.State.MPTimeShiftMode,
                GameManager.LevelType.Forest, 0, score, timeline, null, (e, stat, best) => { sent = e; isNewBest = best; }), () => sent.HasValue);

            Assert.Equal(HTTPServer.Error.None, sent.Value);
            Assert.True(isNewBest);

            bool? found = null;
            TimeShiftOfflineDB.OpponentInfo opponent = null;
            Run(TimeShift.FindOpponentAsync(32, "token-32", TimeShiftManager.GameMode.Glory, GameManager.LevelType.Forest, 0,
                (ok, info) => { found = ok; opponent = info; }), () => found.HasValue);

            Assert.True(found.Value);
            Assert.Equal(31, opponent.m_id);
            Assert.Equal(1500, opponent.m_totalScore);
            Assert.Equal(timeline, opponent.m_timeLine);
        }

        [Fact]
        public void LiteScoreIsSentAndReadBackAsNeighbour()
        {
            // uid 41's lite score is the only one sent in this test, so uid 42's neighbour query
            // must return exactly that entry, at rank 1.
            Assert.Equal(HTTPServer.Error.None, SendLite(41, "token-41", 700));

            System.Collections.Generic.List<LeaderBoardLiteParsingItem.UserData> neighbours = null;
            HTTPServer.Error? error = null;
            Run(Multiplayer.GetLiteNeighborAsync(42, 100, false, (e, list) => { error = e; neighbours = list; }), () => error.HasValue);

            Assert.Equal(HTTPServer.Error.None, error.Value);
            Assert.Single(neighbours);
            Assert.Equal(41, neighbours[0].m_uid);
            Assert.Equal(700, neighbours[0].m_score);
            Assert.Equal(1, neighbours[0].m_rank);
        }

        [Fact]
        public void EmptyLiteBoardOfANewSeasonIsReadBackFromTheCacheOffline()
        {
            // The profile is loaded first, as at the game's start, so the address it keeps does not
            // replace the stand-in's during the test.
            SingletonGameObject<Profile>.Instance.GetCurrentSettings();
            HTTPServer.Utils.ServerUrl = m_server.Url;
            // The parse keeps the last board in these PlayerPrefs keys; they are put back after.
            string[] keys = { "friendsOfflineDBSeason", "rankFriendsOfflineDB" };
            string[] kept = new string[keys.Length];
            for (int i = 0; i < keys.Length; ++i)
            {
                // The null default tells a missing key apart from a stored empty string, so the
                // finally block deletes keys that did not exist before instead of writing them.
                kept[i] = PlayerPrefs.GetString(keys[i], null);
            }
            try
            {
                // Nobody has a score yet, so the board comes with no players and no friends.
                LeaderBoardLiteParsingItem online = null;
                HTTPServer.Error? error = null;
                // Called directly instead of through Run, so frames are pumped here under the same
                // 20 s wall-clock limit.
                Multiplayer.GetLiteLeaderBoard(51, "token-51", -1, (e, board) => { error = e; online = board; });
                DateTime limit = DateTime.UtcNow.AddSeconds(20);
                while (!error.HasValue && DateTime.UtcNow < limit)
                {
                    UnityEngine.Application.RunFrame();
                    Thread.Sleep(2);
                }
                // If the deadline passed, error.Value throws InvalidOperationException, and that
                // also fails the test.
                Assert.Equal(HTTPServer.Error.None, error.Value);
                Assert.Empty(online.m_top10);

                // Read after the online call, so it reflects what that call's parse stored under
                // the keys above. The single friend it must hold is the local player.
                LeaderBoardLiteParsingItem offline = LeaderBoardLiteParsingItem.GetDefaultLeaderBoard();

                Assert.NotNull(offline);
                Assert.Single(offline.m_friends);
                Assert.Equal(SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId, offline.m_friends[0].m_uid);
            }
            finally
            {
                // Each key goes back to its state before the test, whether the asserts passed or
                // not.
                for (int i = 0; i < keys.Length; ++i)
                {
                    if (kept[i] == null)
                    {
                        PlayerPrefs.DeleteKey(keys[i]);
                    }
                    else
                    {
                        PlayerPrefs.SetString(keys[i], kept[i]);
                    }
                }
            }
        }

        [Fact]
        public void StorageLogIsKeptUnderTheDeviceIdTheClientSends()
        {
            // Sent with no fields set. Afterwards the log is looked up under ids.m_uid, and index
            // 0 must be the log that holds the text "saved".
            StorageLogger.IDItem ids = new StorageLogger.IDItem();
            HTTPServer.Error? error = null;

            Run(Misc.SendStorageLogAsync(StorageLogger.MessageType.InfoSave, new ArrayList { "saved" }, ids, e => error = e), () => error.HasValue);

            Assert.Equal(HTTPServer.Error.None, error.Value);
            Assert.Contains("saved", m_server.Store.StorageLogs[ids.m_uid][0]);
        }
    }
}
