using SM_NetworkCore;

/// <summary>
/// The connection that sent the ping takes the time of its answer itself before handing it on.
/// </summary>
public class CmdPingAnswer : CmdHandler<CmdPingAnswerDesc>
{
}
