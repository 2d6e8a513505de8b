/*
 * Base for command handlers. A descriptor is bound through SetDesc, Validate decides whether
 * Execute may run, and Execute by default only logs receipt of the bound descriptor.
 * CheckForClient and CheckForServer let a subclass's Validate reject a command by role using the
 * static CmdDesc.NetworkChecker, and they fail when that checker is unset. The logging helpers are
 * conditional, so calls to them disappear unless MP_LOGGER_ENABLE is defined.
 */
using System.Diagnostics;

namespace SM_NetworkCore
{
    public abstract class CmdHandlerBase
    {
        protected CmdHandlerBase() { }

        private CmdDesc m_desc;

        public virtual bool Validate()
        {
            return true;
        }

        public virtual void Execute()
        {
            MPLogger.LogCmdReceived(m_desc);
        }

        public CmdDesc CmdDesc { get { return m_desc; } }

        #region Common methods

        /// <summary>
        /// Returns false when NetworkChecker is null or does not report a client; that result
        /// stands even when the log call is compiled out.
        /// </summary>
        protected bool CheckForClient()
        {
            if (SM_NetworkCore.CmdDesc.NetworkChecker == null)
            {
                LogValidateError("NetworkChecker not initialized! Call CmdDesc.SetNetworkChecker(INetworkChecker) method.");
                return false;
            }

            if (!SM_NetworkCore.CmdDesc.NetworkChecker.IsClient())
            {
                LogValidateError("Packet can be processed only by the client");
                return false;
            }

            return true;
        }

        protected bool CheckForServer()
        {
            if (SM_NetworkCore.CmdDesc.NetworkChecker == null)
            {
                LogValidateError("NetworkChecker not initialized! Call CmdDesc.SetNetworkChecker(INetworkChecker) method.");
                return false;
            }

            if (!SM_NetworkCore.CmdDesc.NetworkChecker.IsServer())
            {
                LogValidateError("Packet can be processed only by the server");
                return false;
            }

            return true;
        }

        /// <summary>
        /// The Conditional attribute removes the call sites, not these method bodies, when
        /// MP_LOGGER_ENABLE is not defined.
        /// </summary>
        [Conditional("MP_LOGGER_ENABLE")]
        public void LogExecute(string msg) { MPLogger.LogCmdExecute(m_desc, msg, SM_Core.LogType.log); }
        [Conditional("MP_LOGGER_ENABLE")]
        public void LogExecuteWarning(string msg) { MPLogger.LogCmdExecute(m_desc, msg, SM_Core.LogType.warning); }
        [Conditional("MP_LOGGER_ENABLE")]
        public void LogExecuteError(string msg) { MPLogger.LogCmdExecute(m_desc, msg, SM_Core.LogType.error); }
        [Conditional("MP_LOGGER_ENABLE")]
        public void LogValidate(string msg) { MPLogger.LogCmdValidate(m_desc, msg, SM_Core.LogType.log); }
        [Conditional("MP_LOGGER_ENABLE")]
        public void LogValidateWarning(string msg) { MPLogger.LogCmdValidate(m_desc, msg, SM_Core.LogType.warning); }
        [Conditional("MP_LOGGER_ENABLE")]
        public void LogValidateError(string msg) { MPLogger.LogCmdValidate(m_desc, msg, SM_Core.LogType.error); }
        #endregion

        /// <summary>
        /// Execute and the log helpers all read m_desc, so it stays null until this runs.
        /// </summary>
        internal virtual void SetDesc(CmdDesc desc)
        {
            m_desc = desc;
        }
    }
}
