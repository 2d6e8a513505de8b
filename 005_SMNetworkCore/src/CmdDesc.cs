/*
 * Base for network command descriptors: each subclass serializes its own fields, and the static
 * side maps subclasses to integer type ids through a shared CommandController. Pack writes the
 * type id followed by the WriteTo output. Unpack reads the id back, looks up a descriptor with
 * GetDesc and fills it through ReadFrom. Handle then runs the attached handler, validating before
 * executing. The static constructor builds the controller before any instance constructor asks it
 * for a type id, and one static writer and reader serve every Pack and Unpack call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using SM_Core;

namespace SM_NetworkCore
{
    public abstract class CmdDesc : INetworkData
    {
        /// <summary>
        /// Cached result of Name(), built on its first call and reused afterwards.
        /// </summary>
        private string m_name;

        /// <summary>
        /// Names a command where its description is made by hand rather than taken with Get.
        /// </summary>
        public enum CmdKey
        {
            PlayerAdded
        }

        public static INetworkChecker NetworkChecker { get; set; }
        /// <summary>
        /// Integer type id from CommandController; it is written first in every packed form and
        /// used by GetDesc(int) to choose the descriptor on unpack.
        /// </summary>
        public int AssembleType { get; private set; }
        public int From { get; set; }

        internal static CommandController CommandController;
        internal CmdHandlerBase Handler { get; set; }

        /// <summary>
        /// One writer and one reader are shared by all Pack and Unpack calls, and each call resets
        /// or re-inits them before use.
        /// </summary>
        private static DataWriter sm_dataWriter;
        private static DataReader sm_dataReader;


        /// <summary>
        /// Runs before the first instance constructor, so CommandController is created and
        /// initialised before any instance constructor calls GetType on it.
        /// </summary>
        static CmdDesc()
        {
            sm_dataWriter = new DataWriter();
            sm_dataReader = new DataReader();

            CommandController = new CommandController();
            CommandController.Init();
        }

        #region Common methods

        private StringBuilder m_sb = new StringBuilder();

        protected CmdDesc()
        {
            AssembleType = CommandController.GetType(this.GetType());
        }

        /// <summary>
        /// Library version number<see cref="CmdDesc"/>
        /// </summary>
        public static int Version
        {
            get { return 1; }
        }

        /// <summary>
        /// Loads command descriptors from a container.
        /// </summary>
        public static void LoadDescs(DescContainer from)
        {
            CommandController.LoadDescs(from);
        }

        public static void LoadHandlers(Assembly from)
        {
            CommandController.LoadHandlers(from);
        }

        /// <summary>
        /// Return desc by type <see cref="CmdDesc"/>
        /// </summary>
        public static T Get<T>() where T : CmdDesc
        {
            return CommandController.GetCmd<T>();
        }

        /// <summary>
        /// Return desc by type <see cref="CmdDesc"/>
        /// </summary>
        public static CmdDesc GetDesc(int descType)
        {
            return CommandController.GetDesc(descType);
        }

        /// <summary>
        /// Возвращает все зарегистрированные кммандные дескрипторы.
        /// </summary>
        public static Type[] GetAllDescs()
        {
            return CommandController.GetAllDesc();
        }

        /// <summary>
        /// Return desc by type <see cref="CmdDesc"/>
        /// </summary>
        public static CmdDesc GetDesc(Type cmdDesc)
        {
            return CommandController.GetDesc(cmdDesc);
        }

        /// <summary>
        /// Returns the packed state of CmdDesc<see cref="CmdDesc"/>.
        /// </summary>
        public static byte[] Pack(CmdDesc desc)
        {
            // Reset clears the previous packet. The layout is the type id followed by the subclass
            // fields, which ReadFrom must read back in the same order.
            sm_dataWriter.Reset();
            sm_dataWriter.Write(desc.AssembleType);
            desc.WriteTo(sm_dataWriter);

            byte[] data = sm_dataWriter.GetBytes();
            return data;
        }

        /// <summary>
        /// Returns  CmdDesc<see cref="CmdDesc"/>  from a array packed state.
        /// </summary>
        public static CmdDesc Unpack(byte[] data)
        {
            sm_dataReader.Init(data, 0);
            int type = sm_dataReader.GetInt();
            // An unknown id returns null without reading further, and a descriptor whose ReadFrom
            // throws is logged and also yields null.
            CmdDesc desc = GetDesc(type);
            if (desc == null)
            {
                return null;
            }

            try
            {
                desc.ReadFrom(sm_dataReader);
            }
            catch (Exception exception)
            {
                Logger.LogWarning("CmdDesc", "Error while reading desc '" + desc.Name() + "'. Message: " + exception.Message);
                desc = null;
            }

            return desc;
        }

        public static CmdDesc Unpack(byte[] data, int startIndex, out int readed)
        {
            // Fewer than four bytes cannot hold the type id. For example, a 10-byte array with
            // startIndex 8 leaves only 2 bytes, so nothing is read and readed is 0.
            if (data.Length - startIndex < 4)
            {
                readed = 0;
                return null;
            }

            sm_dataReader.Init(data, startIndex);
            int type = sm_dataReader.GetInt();
            CmdDesc desc = GetDesc(type);
            if (desc == null)
            {
                // Only the id was consumed, so readed is 4 and the caller can step past it.
                readed = 4;
                return null;
            }

            try
            {
                desc.ReadFrom(sm_dataReader);
            }
            catch (Exception exception)
            {
                Logger.LogWarning("CmdDesc", "Error while reading desc '" + desc.Name() + "'. Message: " + exception.Message);
                desc = null;
            }

            // Set even after a failed ReadFrom, from however far the reader got.
            readed = sm_dataReader.Readed;
            return desc;
        }

        /// <summary>
        /// Subclasses override WriteTo and ReadFrom as a pair; the base versions write and read
        /// nothing.
        /// </summary>
        public virtual void WriteTo(DataWriter writer)
        {
        }

        public virtual void ReadFrom(DataReader reader)
        {
        }

        /// <summary>
        /// Запускает обработку текущей cmd-команды.
        /// Если обработчик для заданной команды не найден, или проверка способности обработать запрос вернула false, то метод возвращает false.
        /// </summary>
        public bool Handle()
        {
            // A missing handler or a false Validate result logs an error and skips Execute.
            if (Handler == null)
            {
                MPLogger.LogCmdHandle(this, "Handler for command '" + this.GetType().Name + "' not found.", LogType.error);
                return false;
            }

            if (!Handler.Validate())
            {
                MPLogger.LogCmdHandle(this, "Command " + this.GetType().Name + " rejected.", LogType.error);
                return false;
            }

            Handler.Execute();
            return true;
        }

        /// <summary>
        /// Returns a short name desc.
        /// </summary>
        public string Name()
        {
            // Removes "Cmd" and "Desc" from type names that start and end with them, then appends
            // the type id. For example, CmdPingDesc with id 5 gives "[Ping:5]".
            if (m_name == null)
            {
                string value = GetType().Name;
                if (value.StartsWith("Cmd") && value.EndsWith("Desc"))
                {
                    value = value.Replace("Cmd", "");
                    value = value.Replace("Desc", "");
                }
                m_name = "[" + value + ":" + AssembleType + "]";
            }

            return m_name;
        }

        public override string ToString()
        {
            // Clears the reused builder so the returned text holds only this call's output from
            // ToString(StringBuilder).
            m_sb.Remove(0, m_sb.Length);
            return ToString(m_sb).ToString();
        }

        public abstract StringBuilder ToString(StringBuilder sb);
        #endregion
    }
}
