/*
 * Finds the plugin classes of an assembly: the exported, non-abstract types that derive from a
 * base type given by its full name.
 */
using System;
using System.Linq;
using System.Reflection;

namespace PluginManager
{
    public static class AssemblyExtensions
    {
        /// <summary>
        /// 第一个插件类,没有时为null
        /// </summary>
        public static Type GateCRPlugin(this Assembly assembly, string baseTypeName)
        {
            Type[] types = assembly.GateCRPluginType(baseTypeName);
            return types == null ? null : types[0];
        }

        /// <summary>
        /// 所有插件类,没有时为null
        /// </summary>
        public static Type[] GateCRPluginType(this Assembly assembly, string baseTypeName)
        {
            Type[] types = assembly.GetExportedTypes().Where(t => !t.IsAbstract && DerivesFrom(t, baseTypeName)).ToArray();
            return types.Length == 0 ? null : types;
        }

        private static bool DerivesFrom(Type type, string baseTypeName)
        {
            for (Type b = type.BaseType; b != null; b = b.BaseType)
                if (b.FullName == baseTypeName)
                    return true;
            return false;
        }
    }
}
