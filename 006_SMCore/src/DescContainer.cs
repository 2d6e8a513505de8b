using System;
using System.Collections.Generic;
using System.Linq;

namespace SM_Core
{
    /// <summary>
    /// The descriptions of one assembly: every concrete INetworkData class of the assembly that
    /// holds the container, those marked with AssemblyIndexOrder first by index, then the rest by
    /// full name, so every process gives them the same ids from StartId on.
    /// </summary>
    public abstract class DescContainer
    {
        public int StartId { get; private set; }

        protected DescContainer(int startId)
        {
            StartId = startId;
        }

        public List<Type> GetDescriptions()
        {
            return GetType().Assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && typeof(INetworkData).IsAssignableFrom(t))
                .OrderBy(t => Order(t))
                .ThenBy(t => t.FullName, StringComparer.Ordinal)
                .ToList();
        }

        private static int Order(Type type)
        {
            var attribute = (AssemblyIndexOrderAttribute)Attribute.GetCustomAttribute(type, typeof(AssemblyIndexOrderAttribute), false);
            return attribute != null ? attribute.Index : int.MaxValue;
        }
    }
}
