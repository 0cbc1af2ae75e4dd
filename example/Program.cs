/*
 * The example host: runs one CR script from the command line. It loads the modules from
 * CR1PluginsLibraryDir beside the exe, analyses the script, writes the modules' output to the
 * console, runs the script and prints each final variable as "name = value".
 */
using System;
using System.Collections.Generic;
using System.IO;
using PluginManager;
using SolsaRen;

namespace CRConsole
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("用法: CRConsole.exe 脚本.cr");
                return 2;
            }
            AnalyzeCode.CRPluginList = new Dictionary<string, CRPlugin>();
            foreach (var m_Group in PluginsMan.GetCRPluginList(AppDomain.CurrentDomain.BaseDirectory).Values)
                foreach (CRPlugin m_Plugin in m_Group.Values)
                    AnalyzeCode.CRPluginList[m_Plugin.PluginName] = m_Plugin;

            AnalyzeCode m_Code = new AnalyzeCode { Code = File.ReadAllText(args[0]), CRHost = CRHostType.CrazyRobotConsole };
            m_Code.WriteLineOutput = Console.WriteLine;
            m_Code.WriteOutput = Console.Write;
            if (m_Code.Analyze() == 0 || m_Code.HasError)
                return 1;

            ThreadClass m_Thread = new ThreadClass { Variables = new CRVariable() };
            m_Thread.Run2(m_Code.m_FirstPluginInfo);
            foreach (var m_Pair in m_Thread.Variables)
                Console.WriteLine(m_Pair.Key + " = " + m_Pair.Value);
            return 0;
        }
    }
}
