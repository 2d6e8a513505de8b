using SM_NetworkCore;

/// <summary>
/// The connection answers a ping itself before handing it on; both sides take it.
/// </summary>
public class CmdPing : CmdHandler<CmdPingDesc>
{
}
