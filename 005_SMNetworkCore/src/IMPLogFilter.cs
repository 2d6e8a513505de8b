using SM_Core;

namespace SM_NetworkCore
{
    /// <summary>
    /// Decides which command messages MPLogger writes.
    /// </summary>
    public interface IMPLogFilter
    {
        bool IsEnabled(CmdDesc desc, LogType type);
    }
}
