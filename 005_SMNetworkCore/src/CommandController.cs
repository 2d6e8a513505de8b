/*
 * Builds a registry of command descriptions. LoadDescs takes each type a DescContainer lists,
 * gives it a consecutive integer id starting from the container's StartId, creates one instance
 * through its parameterless constructor and indexes it by id and by type. LoadHandlers then scans
 * an assembly for handler classes and attaches a new handler to each matching registered
 * description, so descriptions must be loaded first. Init registers the controller's own
 * descriptions, and the Get methods look entries up afterward.
 */
#define MP_LOGGER_ENABLE

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Diagnostics;

using SM_Core;
using Logger = SM_Core.Logger;

namespace SM_NetworkCore {
    internal class CommandController : DescContainer {
        private Dictionary<int, CmdDesc> m_intToDesc;
        private Dictionary<Type, CmdDesc> m_typeToDesc;
        private Dictionary<Type, int> m_typeToInt;
        private List<Type> m_descAll;
        /// <summary>
        /// Containers already loaded, compared by runtime type so that a container class is loaded
        /// only once.
        /// </summary>
        private List<DescContainer> m_loadedAssemblies;

        public CommandController() : base(0) {
            m_typeToInt = new Dictionary<Type, int>();
            m_typeToDesc = new Dictionary<Type, CmdDesc>();
            m_intToDesc = new Dictionary<int, CmdDesc>();
            m_descAll = new List<Type>();
            m_loadedAssemblies = new List<DescContainer>();
        }

        /// <summary>
        /// Returns the first type in from whose direct base is a generic type with exactly one
        /// argument equal to cmdDesc and whose base's base is CmdHandlerBase, e.g. H :
        /// X&lt;MyDesc&gt; with X&lt;T&gt; : CmdHandlerBase; returns null when none matches.
        /// </summary>
        private Type FindHandlerForCmd(Type cmdDesc, Type[] from) {
            foreach (Type c in from) {
                Type baseType = c.BaseType;
                if (baseType != null && baseType.BaseType != null &&
                    baseType.BaseType == typeof(CmdHandlerBase) &&
                    baseType.IsGenericType && baseType.GetGenericArguments().Count() == 1 &&
                    baseType.GetGenericArguments()[0] == cmdDesc) {
                    return c;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike GetDesc, this throws KeyNotFoundException when T was never registered instead of
        /// returning null.
        /// </summary>
        public T GetCmd<T>() where T : CmdDesc {
            return m_typeToDesc[typeof(T)] as T;
        }

        public CmdDesc GetDesc(int descType) {
            if(!m_intToDesc.ContainsKey(descType)) {
                return null;
            }
            return m_intToDesc[descType];
        }

        public CmdDesc GetDesc(Type descType) {
            if (!m_typeToDesc.ContainsKey(descType)) {
                return null;
            }
            return m_typeToDesc[descType];
        }

        /// <summary>
        /// Returns -1 for a type that was never registered.
        /// </summary>
        public int GetType(Type cmdDesc) {
            if(!m_typeToInt.ContainsKey(cmdDesc)) {
                return -1;
            }
            return m_typeToInt[cmdDesc];
        }

        public void Init() {
            LoadDescs(this);
        }

        public void LoadDescs(DescContainer from) {
            // If already loaded -> skip
            if (m_loadedAssemblies.Find(c => c.GetType() == from.GetType()) != null) {
                return;
            }

            List<Type> descTypes = from.GetDescriptions();
            // Ids run on from StartId in list order, e.g. StartId 100 with three descs gives 100,
            // 101 and 102.
            int id = from.StartId;

            foreach (Type descType in descTypes) {
                CmdDesc duplicated = GetDesc(id);
                // A clashing description is logged and skipped, and its id is passed over.
                if (duplicated != null) {
                    Logger.LogError(string.Format("Desc '{0}' have same id with '{1}'. \n  Assembly for '{0}' is '{2}'\n  Assembly for '{1}' is '{3}'", 
                        descType.Name, duplicated.GetType().Name, 
                        descType.Assembly.FullName, duplicated.GetType().Assembly.FullName
                        ));
                    id++;
                    continue;
                }
                m_typeToInt.Add(descType, id);
                // First throws InvalidOperationException when the type has no public parameterless
                // constructor.
                var constructor = descType.GetConstructors().First(c => c.GetParameters().Length == 0);
                var cmdDesc = constructor.Invoke(new object[] { }) as CmdDesc;
                m_intToDesc.Add(id, cmdDesc);
                m_typeToDesc.Add(descType, cmdDesc);

                id++;
            }
            // All listed types, skipped ones included, feed GetAllDesc.
            m_descAll.AddRange(descTypes);

            m_loadedAssemblies.Add(from);

            LogLoaded(from, descTypes);
        }

        public void LoadHandlers(Assembly from) {
            // Picks every type in the assembly that derives, directly or not, from CmdHandlerBase.
            Type[] handlerTypes = from.GetTypes().Where(c => c.IsSubclassOf(typeof(CmdHandlerBase))).ToArray();

            foreach (var kv in m_typeToDesc) {
                Type handlerType = FindHandlerForCmd(kv.Key, handlerTypes);
                if (handlerType != null) {
                    var constructors = handlerType.GetConstructors();
                    // Only the first parameterless constructor is used; a handler without one is
                    // left unattached, and a later call that matches again replaces Handler.
                    foreach (var constr in constructors) {
                        if (constr.GetParameters().Length == 0) {
                            var handler = constr.Invoke(new object[] { }) as CmdHandlerBase;
                            handler.SetDesc(kv.Value);
                            kv.Value.Handler = handler;
                            break;
                        }
                    }
                }
            }
        }

        public Type[] GetAllDesc() {
            return m_descAll.ToArray();
        }

        /// <summary>
        /// Conditional drops calls to this method unless MP_LOGGER_ENABLE is defined, as it is at
        /// the top of this file.
        /// </summary>
        [Conditional("MP_LOGGER_ENABLE")]
        [DebuggerStepThrough]
        private void LogLoaded(DescContainer from, List<Type> descs) {
            if (descs.Count == 0) {
                Log("No descs in '" + from.GetType().Name + "'");
                return;
            }
            // A skipped duplicate has no instance, so GetDesc(t) is null here and is logged as such.
            var s = descs.Aggregate("Loaded from '" + from.GetType().Name + "' Descs:" + Environment.NewLine, (current, t) => current + "\t" + t + " AssemblyType=" + (GetDesc(t) != null ? (object)GetDesc(t).AssembleType : "none") + "\n");
            Log(s);
        }

        [DebuggerStepThrough]
        [Conditional("MP_LOGGER_ENABLE")]
        internal static void Log(string msg) {
            Logger.Log(msg);
        }
    }
}
