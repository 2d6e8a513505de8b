using System;

namespace SM_Core
{
    /// <summary>
    /// Kinds of log messages. Flags, so a filter can enable several at once; the lower-case names
    /// are the ones the network core uses for the same kinds.
    /// </summary>
    [Flags]
    public enum LogType
    {
        None = 0,
        Debug = 1,
        Info = 2,
        Warning = 4,
        Attention = 8,
        Assert = 16,
        Error = 32,
        Exception = 64,

        log = Info,
        warning = Warning,
        error = Error
    }
}
