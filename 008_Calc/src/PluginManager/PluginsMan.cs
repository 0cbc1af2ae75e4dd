/*
 * Finds plugin classes in the DLLs of an application folder and its CR1PluginsLibraryDir
 * subfolder, creates one instance of each allowed class, and returns the instances grouped by
 * category. GetCRPluginList gathers and sorts the file paths. Process loads each DLL and passes
 * its plugin types to AddPlugin. AddPlugin filters each type against the allowed list, creates an
 * instance and files it under a "Category.PluginLongType" key. The keys are then split at their
 * first dot to form the groups. ReadFileBytes is a separate helper that returns a file's bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Xml.Serialization;

using SolsaRen;


namespace PluginManager
{
    // загружает плагины из папки с программой
    public class PluginsMan
    {
        // Возвращает плагины по списку 
        public static IDictionary<string, IDictionary<string, CRPlugin>> GetCRPluginList(string ApplicationDir)
        {
            // A null allowed list means every plugin type found is loaded.
            return GetCRPluginList(ApplicationDir, null);
        }

        // если список = null, то грузим всё
        public static IDictionary<string, IDictionary<string, CRPlugin>> GetCRPluginList(string ApplicationDir,
                                                                            Dictionary<String, String> pluginsAllow)
        {
            List<string> FilesList = new List<string>();
            FilesList.AddRange(Directory.GetFiles(ApplicationDir));
            // Directory.GetFiles is not recursive and throws DirectoryNotFoundException when a
            // folder is missing, so both folders must exist.
            FilesList.AddRange(Directory.GetFiles(ApplicationDir + "//CR1PluginsLibraryDir"));

            IDictionary<string, CRPlugin> m_AllPlugins = new Dictionary<string, CRPlugin>();

            // Sorting by the lower-cased path gives a fixed load order whatever the letter case.
            foreach (string m_File in FilesList.OrderBy(q => q.ToLower()).ToList())
                Process(m_File, ref m_AllPlugins, pluginsAllow);

            // Раскладываем плагины по группам (группа - часть ключа до первой точки)
            IDictionary<string, IDictionary<string, CRPlugin>> m_PluginList = new Dictionary<string, IDictionary<string, CRPlugin>>();

            foreach (var m_pair in m_AllPlugins)
            {
                // Every key was built with a category prefix and a dot, so IndexOf always finds
                // one; e.g. "CodeGenerators_ByteCode.X" goes to group "CodeGenerators_ByteCode",
                // which is separate from "CodeGenerators".
                string m_group = m_pair.Key.Substring(0, m_pair.Key.IndexOf('.'));

                if (m_PluginList.ContainsKey(m_group) == false)
                    m_PluginList.Add(m_group, new Dictionary<String, CRPlugin>());

                // Inside a group the entries keep their full prefixed key.
                m_PluginList[m_group].Add(m_pair.Key, m_pair.Value);
            }

            return m_PluginList;
        }

        public static void Process(String m_FileName, ref IDictionary<string, CRPlugin> m_PluginList, 
                                                 Dictionary<String, String> pluginsAllow)
        {
            if (m_FileName.ToLower().EndsWith(".dll") == false)
                return;

            // LoadFile loads by exact path. A DLL that is not a .NET assembly throws
            // BadImageFormatException and is skipped, so the scan goes on with the next file.
            Assembly m_plugin_file;
            try { m_plugin_file = Assembly.LoadFile(m_FileName); }
            catch (BadImageFormatException) { return; }

            if ((m_plugin_file.GateCRPlugin("SolsaRen.CRPlugin") == null))
                return;

            var m_plugins = m_plugin_file.GateCRPluginType("SolsaRen.CRPlugin");

            if (m_plugins == null)
            {
                return;
            }

            // C# does not let a lambda use a ref parameter, so the dictionary is copied to a
            // local; both refer to the same object, so the additions reach the caller.
            var m_List = m_PluginList;

            // Просматриваем все классы и грузим их, если разрешено
            m_plugins.ToList().ForEach(i => AddPlugin(m_List, i, pluginsAllow));
        }

        private static void AddPlugin(IDictionary<string, CRPlugin> m_PluginList, 
                                                                            Type m_PluginType, 
                                                        Dictionary<string, string> pluginsAllow)
        {
            // Обрабатываем только те, которые нам нужны, если список пустой, то значит - всё
            if (pluginsAllow != null)
            {
                // Matching is by the type's short Name, so classes with the same name in different
                // namespaces share one allowed entry. A non-null but empty list lets nothing
                // through.
                if (pluginsAllow.ContainsKey(m_PluginType.Name))
                { 
                    // Guid.ToString() gives lowercase hyphenated digits without braces, so the
                    // allowed value must be written exactly that way; an uppercase or braced GUID
                    // is rejected.
                    if (pluginsAllow[m_PluginType.Name] != m_PluginType.GUID.ToString())
                    {
                        // Несоответствие DLL - либо нет, безопасности для загрузки плагина.
                        // Попытка загрузить не тот плагин что надо.
                        // Выходим
                        return;
                    }
                }
                else
                {
                    // Такой плагин не требуется, либо не разрешена его загрузка
                    return;
                }
            }


            // The type needs a public parameterless constructor. The instance is created before
            // its PluginType is checked, so a type of any other kind is constructed and then not
            // stored.
            var m_plugin = (CRPlugin)Activator.CreateInstance(m_PluginType);

            // codeplugin
            if (m_plugin.PluginType.ToString() == XCRPluginType.Code.ToString())
            {
                Console.WriteLine(m_plugin.PluginName + " " + m_plugin.PluginLongType);
                // так как в одном файле может быть несколько плагинов - надо обработать каждый
                m_PluginList.Add("CodeGenerators." + m_plugin.PluginLongType, m_plugin);
            }

            // CodeCompilators
            if (m_plugin.PluginType.ToString() == XCRPluginType.Compilator.ToString())
            {
                // так как в одном файле может быть несколько плагинов - надо обработать каждый
                m_PluginList.Add("CodeCompilators." + m_plugin.PluginLongType, m_plugin);
            }

            // VirtualMachines
            if (m_plugin.PluginType.ToString() == XCRPluginType.VM.ToString())
            {
                // так как в одном файле может быть несколько плагинов - надо обработать каждый
                m_PluginList.Add("VirtualMachines." + m_plugin.PluginLongType, m_plugin);
            }

            // CodeGenerators_BCPU
            if (m_plugin.PluginType.ToString() == XCRPluginType.BGenerators.ToString())
            {
                // так как в одном файле может быть несколько плагинов - надо обработать каждый
                m_PluginList.Add("CodeGenerators_ByteCode." + m_plugin.PluginLongType, m_plugin);
            }
        }

        /// <summary>
        /// Returns null both for a missing file and for an empty one; otherwise it reads the whole
        /// file into one array sized from its length.
        /// </summary>
        public static byte[] ReadFileBytes(string fileName)
        {
            if (!File.Exists(fileName))
                return null;

            int byteCount = (int)new System.IO.FileInfo(fileName).Length;
            if (byteCount == 0)
                return null;
            byte[] bytes = new byte[byteCount];
            using (System.IO.FileStream fileStream = new System.IO.FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                fileStream.Read(bytes, 0, bytes.Length);
                fileStream.Close();
            }
            return bytes;
        }

    }
}
