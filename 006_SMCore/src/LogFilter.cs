namespace SM_Core
{
    /// <summary>
    /// Decides which messages Logger passes on to its listeners.
    /// </summary>
    public abstract class LogFilter
    {
        public abstract bool IsEnabled(LogType type, string layer);
    }
}
