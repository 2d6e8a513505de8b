using System.Collections.Generic;

namespace SM_Core
{
    /// <summary>
    /// A layer listed in EnabledLayers passes the types given for it; any other layer passes
    /// EnabledLogTypes. Errors and exceptions always pass.
    /// </summary>
    public class DefaultLogFilter : LogFilter
    {
        public LogType EnabledLogTypes { get; set; }

        public Dictionary<string, LogType> EnabledLayers { get; private set; }

        public DefaultLogFilter()
        {
            EnabledLogTypes = LogType.Debug | LogType.Info | LogType.Warning | LogType.Attention | LogType.Assert | LogType.Error | LogType.Exception;
            EnabledLayers = new Dictionary<string, LogType>();
        }

        public override bool IsEnabled(LogType type, string layer)
        {
            if ((type & (LogType.Error | LogType.Exception)) != 0)
            {
                return true;
            }

            LogType enabled;
            if (!EnabledLayers.TryGetValue(layer ?? string.Empty, out enabled))
            {
                enabled = EnabledLogTypes;
            }
            return (enabled & type) != 0;
        }
    }
}
