/*
 * Test helper that loads the module list once and runs a script through AnalyzeCode and then
 * ThreadClass, collecting what the modules write. AnalyzeCode.CRPluginList is static and shared by
 * all tests, which xUnit may run in parallel, so it is filled under a lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using PluginManager;
using SolsaRen;

namespace Tests
{
    /// <summary>
    /// Runs a CR script the way the example host does: the modules from plugins/CR1PluginsLibraryDir,
    /// AnalyzeCode, then ThreadClass.
    /// </summary>
    public static class ScriptHost
    {
        /// <summary>
        /// The modules are read from a plugins folder beside the test binaries.
        /// </summary>
        public static readonly string PluginsDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins");

        private static readonly object Lock = new object();

        public static void LoadPlugins()
        {
            lock (Lock)
            {
                // Only the first call builds the list. If two modules share a name, the one loaded
                // last wins.
                if (AnalyzeCode.CRPluginList == null)
                {
                    var list = new Dictionary<string, CRPlugin>();
                    foreach (var group in PluginsMan.GetCRPluginList(PluginsDir).Values)
                        foreach (CRPlugin plugin in group.Values)
                            list[plugin.PluginName] = plugin;
                    // The field is assigned only once the dictionary is complete.
                    AnalyzeCode.CRPluginList = list;
                }
            }
        }

        public static CRVariable Run(string script, out string output, CRVariable variables = null)
        {
            LoadPlugins();
            var text = new StringBuilder();
            var code = new AnalyzeCode { Code = script };
            // Appends are locked on the builder so that writes coming from the run thread do not
            // interleave.
            code.WriteLineOutput = m => { lock (text) text.AppendLine(m); };
            code.Analyze();
            var thread = new ThreadClass { Variables = variables ?? new CRVariable() };
            // After a script error found by Analyze the run is skipped, and the variables returned
            // are just the input.
            if (!code.HasError && code.m_FirstPluginInfo != null)
                thread.Run2(code.m_FirstPluginInfo);
            output = text.ToString();
            return thread.Variables;
        }
    }
}
