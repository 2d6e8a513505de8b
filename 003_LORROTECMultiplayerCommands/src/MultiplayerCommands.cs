using SM_Core;

namespace LORROTEC.MultiplayerCommands
{
    /// <summary>
    /// The game's own commands. Ids start at 1000, clear of the network core's (from 0) and the
    /// master server's (from 50000).
    /// </summary>
    public class MultiplayerCommands : DescContainer
    {
        public const int FirstId = 1000;

        public MultiplayerCommands() : base(FirstId) { }
    }
}
