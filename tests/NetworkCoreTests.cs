using SM_MasterServerCommands;
using SM_NetworkCore;

namespace Tests
{
    using Assert = Xunit.Assert;
    using Xunit;

    public class NetworkCoreTests
    {
        [Fact]
        public void MasterServerCommandRoundTripsThroughPackAndUnpack()
        {
            CmdDesc.LoadDescs(new MasterServerCommands());
            var desc = CmdDesc.Get<CmdUpdateHostDesc>();
            desc.PlayersCount = 3;
            desc.PlayersLimit = 8;

            var unpacked = (CmdUpdateHostDesc)CmdDesc.Unpack(CmdDesc.Pack(desc));

            Assert.True(unpacked.AssembleType >= 50000);
            Assert.Equal(3, unpacked.PlayersCount);
            Assert.Equal(8, unpacked.PlayersLimit);
        }
    }
}
