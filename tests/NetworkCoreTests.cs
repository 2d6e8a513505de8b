/*
 * Unit tests for the command layer and the crash reporter, without sockets. Two test descriptions
 * are registered through their own container, whose ids start at 90000, and a handler for one of
 * them counts its executions in static fields. The tests cover id assignment, packing and
 * unpacking with offsets and unknown ids, handling that validates before executing, the master
 * server commands' ids and lists, and the crash report file. The description registry is static,
 * so each test loads the commands it needs itself.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using SM_Core;
using SM_MasterServerCommands;
using SM_NetworkCore;
using TelmeNix;
using Xunit;

namespace Tests
{
    using Assert = Xunit.Assert;
    using CrashReporter = TelmeNix.CrashReporter;

    // Descriptions of the test assembly, registered through their own container.
    [AssemblyIndexOrder(0)]
    public class TestMoveDesc : CmdDesc
    {
        public int CharacterId { get; set; }
        public float Speed { get; set; }
        public string Label { get; set; }

        /// <summary>
        /// ReadFrom must read the fields in the same order and types that WriteTo writes them.
        /// </summary>
        public override void WriteTo(DataWriter writer)
        {
            writer.Write(CharacterId);
            writer.Write(Speed);
            // A null Label is written as an empty string, so it reads back as "" and not as null.
            writer.Write(Label ?? string.Empty);
        }

        public override void ReadFrom(DataReader reader)
        {
            CharacterId = reader.GetInt();
            Speed = reader.GetFloat();
            Label = reader.ReadString();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            return sb.Append(CharacterId).Append(' ').Append(Speed).Append(' ').Append(Label);
        }
    }

    [AssemblyIndexOrder(1)]
    public class TestUnhandledDesc : CmdDesc
    {
        public override StringBuilder ToString(StringBuilder sb)
        {
            return sb;
        }
    }

    /// <summary>
    /// The static fields are shared by all tests and never reset, so tests compare Executed before
    /// and after.
    /// </summary>
    public class TestMoveHandler : CmdHandler<TestMoveDesc>
    {
        public static bool Accept = true;
        public static int Executed;

        /// <summary>
        /// Refuses when Accept is off or the character id is negative, e.g. -1.
        /// </summary>
        public override bool Validate()
        {
            return Accept && m_desc.CharacterId >= 0;
        }

        public override void Execute()
        {
            // The base Execute runs first; the count goes up only after it.
            base.Execute();
            Executed++;
        }
    }

    public class TestCommands : DescContainer
    {
        public const int FirstId = 90000;

        /// <summary>
        /// Passes the first id to the base container, from which its descriptions are numbered.
        /// </summary>
        public TestCommands() : base(FirstId) { }

        /// <summary>
        /// Registers the descriptions first and then the handlers found in this assembly.
        /// </summary>
        public static void Load()
        {
            CmdDesc.LoadDescs(new TestCommands());
            CmdDesc.LoadHandlers(typeof(TestCommands).Assembly);
        }
    }

    [Collection("Network")]
    public class NetworkCoreTests
    {
        [Fact]
        public void DescriptionsTakeIdsFromTheirContainerStart()
        {
            TestCommands.Load();

            Assert.Equal(TestCommands.FirstId, CmdDesc.Get<TestMoveDesc>().AssembleType);
            Assert.Equal(TestCommands.FirstId + 1, CmdDesc.Get<TestUnhandledDesc>().AssembleType);
            // Looking up the id returns the same shared instance that Get gives.
            Assert.Same(CmdDesc.Get<TestMoveDesc>(), CmdDesc.GetDesc(TestCommands.FirstId));
        }

        [Fact]
        public void PackedCommandUnpacksToEqualFields()
        {
            TestCommands.Load();
            TestMoveDesc desc = CmdDesc.Get<TestMoveDesc>();
            desc.CharacterId = 7;
            desc.Speed = 2.5f;
            desc.Label = "lion";
            byte[] data = CmdDesc.Pack(desc);
            // The fields are changed after Pack, so the unpacked values can only have come from
            // the bytes.
            desc.CharacterId = 0;
            desc.Label = null;

            TestMoveDesc unpacked = (TestMoveDesc)CmdDesc.Unpack(data);

            Assert.Equal(7, unpacked.CharacterId);
            Assert.Equal(2.5f, unpacked.Speed);
            Assert.Equal("lion", unpacked.Label);
        }

        [Fact]
        public void UnpackFromOffsetCountsTheBytesRead()
        {
            TestCommands.Load();
            TestMoveDesc desc = CmdDesc.Get<TestMoveDesc>();
            desc.CharacterId = 3;
            desc.Label = "ab";
            byte[] packed = CmdDesc.Pack(desc);
            // Two extra bytes in front show that the offset is honoured.
            byte[] data = new byte[] { 9, 9 }.Concat(packed).ToArray();

            int readed;
            CmdDesc unpacked = CmdDesc.Unpack(data, 2, out readed);

            Assert.IsType<TestMoveDesc>(unpacked);
            // The count covers only the command's bytes, not the two bytes skipped by the offset.
            Assert.Equal(packed.Length, readed);
        }

        [Fact]
        public void UnknownIdUnpacksToNull()
        {
            TestCommands.Load();
            // Four bytes holding an id that is not registered.
            byte[] data = BitConverter.GetBytes(123456789);

            int readed;
            Assert.Null(CmdDesc.Unpack(data));
            Assert.Null(CmdDesc.Unpack(data, 0, out readed));
            // An unknown id still counts as 4 bytes read, while two bytes, too short to hold an
            // id, count as 0.
            Assert.Equal(4, readed);
            Assert.Null(CmdDesc.Unpack(new byte[] { 1, 2 }, 0, out readed));
            Assert.Equal(0, readed);
        }

        [Fact]
        public void HandleRunsValidateThenExecute()
        {
            TestCommands.Load();
            TestMoveDesc desc = CmdDesc.Get<TestMoveDesc>();
            desc.CharacterId = 1;
            TestMoveHandler.Accept = true;
            int before = TestMoveHandler.Executed;

            Assert.True(desc.Handle());
            Assert.Equal(before + 1, TestMoveHandler.Executed);
        }

        [Fact]
        public void HandleRefusesWhenValidateFails()
        {
            TestCommands.Load();
            TestMoveDesc desc = CmdDesc.Get<TestMoveDesc>();
            // Negative fails validation whatever Accept is.
            desc.CharacterId = -1;
            int before = TestMoveHandler.Executed;

            Assert.False(desc.Handle());
            Assert.False(CmdDesc.Get<TestUnhandledDesc>().Handle());
            Assert.Equal(before, TestMoveHandler.Executed);
        }

        [Fact]
        public void MasterServerCommandRoundTripsThroughPackAndUnpack()
        {
            CmdDesc.LoadDescs(new MasterServerCommands());
            var desc = CmdDesc.Get<CmdUpdateHostDesc>();
            desc.PlayersCount = 3;
            desc.PlayersLimit = 8;

            var unpacked = (CmdUpdateHostDesc)CmdDesc.Unpack(CmdDesc.Pack(desc));

            // The master server container starts at 50000, and its other descriptions get ids
            // above it.
            Assert.Equal(50000, CmdDesc.Get<CmdConnectedToMasterServerDesc>().AssembleType);
            Assert.True(unpacked.AssembleType > 50000);
            Assert.Equal(3, unpacked.PlayersCount);
            Assert.Equal(8, unpacked.PlayersLimit);
        }

        [Fact]
        public void MasterServerGameListCarriesHostInfo()
        {
            CmdDesc.LoadDescs(new MasterServerCommands());
            var desc = CmdDesc.Get<CmdGameListDesc>();
            var game = new CmdGameListDesc.GameInfo();
            game.HostId = 4;
            game.HostInfo = new HostInfo { HostName = "arena", Guid = "g1", PlayersCount = 1, PlayersLimit = 2, Port = 27002, GameType = 102 };
            game.HostInfo.IpAddres = new IpAddres("127.0.0.1");
            game.Players.Add(11);
            desc.GameInfos.Clear();
            desc.GameInfos.Add(game);
            desc.Query = "q";

            var unpacked = (CmdGameListDesc)CmdDesc.Unpack(CmdDesc.Pack(desc));

            CmdGameListDesc.GameInfo read = unpacked.GameInfos.Single();
            Assert.Equal(4, read.HostId);
            Assert.Equal("arena", read.HostInfo.HostName);
            Assert.Equal(102, read.HostInfo.GameType);
            // The address is compared with a new IpAddres, so this relies on value equality.
            Assert.Equal(new IpAddres("127.0.0.1"), read.HostInfo.IpAddres);
            Assert.Equal(new[] { 11 }, read.Players);
            Assert.Equal("q", unpacked.Query);
        }

        [Fact]
        public void CrashReporterKeepsLoggedErrorInItsReport()
        {
            // Report files are looked for next to the running program, named from its path
            // followed by _log_ and ending in .txt.
            string prefix = Environment.GetCommandLineArgs()[0] + "_log_";
            string dir = Path.GetDirectoryName(Path.GetFullPath(prefix));
            string pattern = Path.GetFileName(prefix) + "*.txt";
            // Files already present are listed first, so only the report made by this test is read
            // and then deleted.
            string[] before = Directory.GetFiles(dir, pattern);
            CrashReporter.InitInstance();
            try
            {
                // The Guid makes the error text unique to this run.
                Logger.LogError("arena", "cutter broke " + Guid.NewGuid());
                Logger.Log("arena", "only a note");
                CrashReporter.Instance.SaveCurrentLog();

                // Single requires exactly one new report file.
                string report = Directory.GetFiles(dir, pattern).Except(before).Select(File.ReadAllText).Single();
                Assert.Contains("LogError", report);
                Assert.Contains("cutter broke", report);
                // The plain log line must not reach the report, but the error must, along with its
                // level name.
                Assert.DoesNotContain("only a note", report);
            }
            finally
            {
                CrashReporter.FreeInstance();
                foreach (string file in Directory.GetFiles(dir, pattern).Except(before))
                {
                    File.Delete(file);
                }
            }
        }
    }
}
