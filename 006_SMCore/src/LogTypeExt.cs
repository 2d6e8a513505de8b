/*
 * Clears flag bits from a LogType value with a bitwise AND against the complement of the flag.
 */
namespace SM_Core
{
    public static class LogTypeExt
    {
        public static LogType RemoveFlag(this LogType types, LogType flag)
        {
            // For example, (Info | Error).RemoveFlag(Error) gives Info; bits that are not set are
            // left as they are.
            return types & ~flag;
        }
    }
}
