/*
 * Holds one script analysis session: the editor source in Code, plugin lookups by queue and by
 * editor line, breakpoint lines, and the output and lifecycle delegates a host wires up. The three
 * Gen*Analyze entry points all funnel into GenAnalyze and differ only in the isDll and isNetDll
 * flags they pass and whether an input config is forwarded. Static members are shared by every
 * instance in the process: the plugin dictionary, the thread pool, the queue and scheduling
 * delegates, and the find-string pattern that the static constructor compiles once. Instance
 * delegates such as WriteLineOutput belong to one session, but assigning a static delegate from
 * one host changes it for all sessions.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using CrazyRobotTools;
using Amib.Threading;
using System.IO;
using ListStorage;
namespace SolsaRen
{
    // 這個類別有一個公開屬性(property)Code,Code屬性是在編輯器內的原始程式碼。
    // 本類別裡面會將CRSource檔，分析程式區段與程式碼裡主要的部分。
    public class AnalyzeCode
    {
        private string m_FirstValue;
        private string m_SecondValue;
        private string m_ThirdValue;
        public static IDictionary<string, CRPlugin> CRPluginList;// 表示所有由CRSource檔裡，參考引用的CRPlugins。
        public IList<CRPlugin> CRPluginByQueue;// 指向CRPluginList在佇列的程式碼。
        // DicCRPluginByEditorLine表示「編輯器第幾行的文字」
        // 對應到「CRSource檔裡的某一個CRPlugin」的一個字典項目。
        public Dictionary<int, CRPlugin> CRPluginByEditorLine;
        public CRPlugin m_FirstPluginInfo;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public AnalyzeCode()
        {
        }
        public string Code
        {
            get;
            set;
        }
        public string ClassID
        {
            get;
            set;
        }
        public event BreakPointPauseDelegate BreakPointPause;
        /// <summary>
        /// Static and unassigned here, so it stays null until a host supplies a pool, and that
        /// single pool then serves every AnalyzeCode instance.
        /// </summary>
        public static SmartThreadPool CustomThreadPool;
        /// <summary>
        /// Defaults to Html, so a session whose host never sets CRHost reports itself as
        /// Html-hosted.
        /// </summary>
        public CRHostType CRHost = CRHostType.Html;// 表示這支程式，是從哪種Host呼叫的。
        public object Host;// 表示這支程式的Host。
        public bool IsFromCR;// 表示這支程式是否是從CR來呼叫的。
        public bool IsInnerCR;// 表示是否是內部CR(例如透過CRExp起來的CR或CRLog)
        /// <summary>
        /// No initializer, so this is null until assigned; code that reads it before a host sets it
        /// must allow for null.
        /// </summary>
        public IList<int> BreakPointLines;
        public WriteLineDelegate WriteLineOutput;
        public WriteDelegate WriteOutput;
        public DrawImageDelegate DrawImageOutput;// 繪製圖片
        public ClearWriteLineDelegate ClearWriteLineOutput;// 清除繪製線。
        public IamStartDelegate IAmStart;// 描述當CR開始執行時
        public IamStopDelegate IAmStop;// 描述當CR執行結束時
        public IamErrorDelegate IAmError;// 描述當CR出現錯誤時
        public IStartRunCRDelegate IStartRunCR;// 開始執行程式碼(非runPlugin而是run)
        public GetCRFilePathDelegate GetCRFilePathInput;// 傳CR檔的路徑
        public OutputDelegate LastPluginRunned;// 描述最後一個Plugin是什麼
        /// <summary>
        /// This delegate and the queue delegates below it are static, so one assignment applies to
        /// every session and a later assignment replaces it for all of them.
        /// </summary>
        public static SetMaxRunningCountDelegate SetMaxRunningCount;// 設定同時可跑的CR數。
        public static ServerGetWaitingTaskCountDelegate ServerGetWaitingTaskCount;// 取得相同的類別的Id下要排隊的CR的數量。
        public event UnlockWaitingTaskCountSmallerThanDelegate UnlockWaitingTaskCountSmallerThanPlugin;
        public static ClearCrFromServerQueueDelegate ClearCrFromServerQueue;
        public static SaveMessageQueueObjectDelegate SaveMessageQueueObject;
        public static RunCRDelegate LocalRunCR;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UnlockWaitingTaskCountSmallerThan(string classid, int waittingCount, int runningCount)
        {
            if (UnlockWaitingTaskCountSmallerThanPlugin != null)
                UnlockWaitingTaskCountSmallerThanPlugin(classid, waittingCount, runningCount);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool SaveMessageQueueObjectCode(MessageQueueObject messageQueueObject)
        {
            if (SaveMessageQueueObject == null)
                return false;
            SaveMessageQueueObject(messageQueueObject);
            return true;
        }
        /// <summary>
        /// Asks GenAnalyze for the .NET library form by passing isDll true and isNetDll true, and
        /// forwards the caller's input config.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GenNetDllAnalyze(bool isMain, Dictionary<string, string> runcrList, FileInfo crFileInfo, string className, string rootSourceName,
            List<string> inputFields, CRInputConfig crInputConfig)
        {
            this.GenAnalyze(true, true, isMain, runcrList, crFileInfo, className, rootSourceName, inputFields, crInputConfig);
        }
        /// <summary>
        /// Asks GenAnalyze for the plain library form by passing isDll true and isNetDll false, and
        /// forwards the input config.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GenDllAnalyze(bool isMain, Dictionary<string, string> runcrList, FileInfo crFileInfo, string className, string rootSourceName,
            List<string> inputFields, CRInputConfig crInputConfig)
        {
            this.GenAnalyze(true, false, isMain, runcrList, crFileInfo, className, rootSourceName, inputFields, crInputConfig);
        }
        /// <summary>
        /// Executable form. Both flags are false, and this signature has no config parameter, so
        /// GenAnalyze receives null for crInputConfig on this path.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GenExeAnalyze(bool isMain, Dictionary<string, string> runcrList, FileInfo crFileInfo, string className, string rootSourceName,
            List<string> inputFields)
        {
            this.GenAnalyze(false, false, isMain, runcrList, crFileInfo, className, rootSourceName, inputFields, null);
        }
        /// <summary>
        /// Common target of the three wrappers, which pass the flag pairs (true, true), (true,
        /// false) and (false, false). None of them passes isDll false with isNetDll true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GenAnalyze(bool isDll, bool isNetDll, bool isMain, Dictionary<string, string> runcrList, FileInfo crFileInfo, string className,
            string rootSourceName, List<string> inputFields, CRInputConfig crInputConfig)
        {
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetListEntry(ref List<string> list, string entry)
        {
            return null;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddListEntry(ref List<string> list, string entry)
        {
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsValid(object value)
        {
            return true;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Analyze()
        {
            CRPluginByQueue = new List<CRPlugin>();
            CRPluginByEditorLine = new Dictionary<int, CRPlugin>();
            m_FirstPluginInfo = null;
            m_LastPluginInfo = null;
            string[] m_Lines = (Code ?? string.Empty).Split('\n');
            for (int i = 0; i < m_Lines.Length; i++)
            {
                string m_Line = m_Lines[i].Trim();
                if (m_Line.Length == 0 || m_Line.StartsWith("//"))
                    continue;
                int m_LineNumber = i + 1;
                Match m_Match = StatementPattern.Match(m_Line);
                CRPlugin m_Prototype = null;
                if (!m_Match.Success || CRPluginList == null || !CRPluginList.TryGetValue(m_Match.Groups["Name"].Value, out m_Prototype))
                {
                    HasError = true;
                    LastErrorMessage = "第" + m_LineNumber + "行: " + (m_Match.Success ? "没有找到命令 " + m_Match.Groups["Name"].Value : "语法错误 " + m_Line);
                    if (WriteLineOutput != null)
                        WriteLineOutput(LastErrorMessage);
                    continue;
                }
                if (m_Prototype.CRPluginList == null)
                    m_Prototype.CRPluginList = new List<CRPlugin>(CRPluginList.Values);
                CRPlugin m_Plugin = m_Prototype.CreateObject(m_Prototype.PluginName, m_Match.Groups["Expression"].Value, m_LineNumber, m_LineNumber);
                SetPluginHost(m_Plugin);
                if (m_LastPluginInfo != null)
                {
                    CRPlugin m_Next = m_Plugin;
                    CRPlugin m_Previous = m_LastPluginInfo;
                    m_Previous.Output += delegate(CRVariable m_Variables)
                    {
                        m_Next.Input(m_Previous, m_Variables);
                        m_Next.Run();
                    };
                }
                if (m_FirstPluginInfo == null)
                    m_FirstPluginInfo = m_Plugin;
                m_Plugin.FirstCRPlugin = m_FirstPluginInfo;
                CRPluginByQueue.Add(m_Plugin);
                CRPluginByEditorLine[m_LineNumber] = m_Plugin;
                m_LastPluginInfo = m_Plugin;
            }
            if (m_LastPluginInfo != null)
            {
                CRPlugin m_Last = m_LastPluginInfo;
                m_Last.Output += delegate(CRVariable m_Variables) { EndOutput(m_Last, m_Variables); };
            }
            return CRPluginByQueue.Count;
        }
        /// <summary>
        /// 一行语句: 命令名(参数);
        /// </summary>
        private static readonly Regex StatementPattern = new Regex(@"^(?<Name>[^\s(]+)\s*\((?<Expression>.*)\)\s*;?$");
        /// <summary>
        /// 把宿主的设置和委托交给模块
        /// </summary>
        private void SetPluginHost(CRPlugin m_Plugin)
        {
            m_Plugin.CRHost = CRHost;
            m_Plugin.Host = Host;
            m_Plugin.IsFromCR = IsFromCR;
            m_Plugin.IsInnerCR = IsInnerCR;
            m_Plugin.CRClassID = ClassID;
            m_Plugin.GetCRFilePath += GetCRFilePathInput;
            m_Plugin.WriteLineOutput += WriteLineOutput;
            m_Plugin.WriteOutput += WriteOutput;
            m_Plugin.DrawImageOutput += DrawImageOutput;
            m_Plugin.ClearWriteLineOutput += ClearWriteLineOutput;
            m_Plugin.IAmStart += IAmStart;
            m_Plugin.IAmStop += IAmStop;
            m_Plugin.IAmError += IAmError;
            m_Plugin.IStartRunCR += IStartRunCR;
            m_Plugin.LocalRunCR += LocalRunCR;
            m_Plugin.IAmBreakPoint += BreakPointPause;
            m_Plugin.HasBreakPoint = BreakPointLines != null && BreakPointLines.Contains(m_Plugin.PluginAtLine);
            m_Plugin.SetMaxRunningCount = SetMaxRunningCount;
            m_Plugin.ServerGetWaitingTaskCount = ServerGetWaitingTaskCount;
            m_Plugin.ClearCrFromServerQueue = ClearCrFromServerQueue;
            m_Plugin.SaveMessageQueueObject = SaveMessageQueueObject;
            UnlockWaitingTaskCountSmallerThanPlugin += m_Plugin.UnlockWaitingTaskCountSmallerThanPlugin;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ProcessSyntaxGroups(IDictionary<string, IList<NumberHolder>> m_ListDictionaryBySyntaxGroupName)
        {
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Cleanup()
        {
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int RunSyntaxGroups(IDictionary<string, Stack<NumberHolder>> m_StackDictionaryBySyntaxGroupName,
            IDictionary<string, IList<NumberHolder>> m_ListDictionaryBySyntaxGroupName, ref bool isBreak)
        {
            return 0;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void EndOutput(CRPlugin PreviousCRPlugin, CRVariable Variables)
        {
            if (LastPluginRunned != null)
                LastPluginRunned(PreviousCRPlugin, Variables);
        }
        public CRPlugin m_LastPluginInfo;
        /// <summary>
        /// Uses the as operator, so a null argument or any object that is not a string array yields
        /// null instead of throwing; callers must null-check the result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string[] AsStringArray(object value)
        {
            return value as string[];
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetText()
        {
            return null;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetPluginText(CRPlugin i, string k, string o)
        {
        }
        /// <summary>
        /// Static, so it is shared by all instances and stays null until a host assigns it.
        /// </summary>
        public static Function<CRPlugin, DateTime> UpdateNextTime;
        /// <summary>
        /// Readonly and set only in the static constructor, so every instance matches against the
        /// same compiled pattern.
        /// </summary>
        private static readonly Regex FindStringPattern;
        /// <summary>
        /// Starts false, with LastErrorMessage starting null, until something in the session sets
        /// them.
        /// </summary>
        public bool HasError;
        public string LastErrorMessage;
        /// <summary>
        /// The runtime runs this once, before the type is first used, so the pattern exists before
        /// any instance or static member reads it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static AnalyzeCode()
        {
            // Multiline lets ^ match at the start of each line. For the line "
            // //=FindString(f(x));", IgnoreCase accepts the mixed case, and greedy .+ extends to
            // the last ")" before the optional ";", so FindText captures "f(x)". Because . stops
            // at a newline, a capture never spans lines.
            AnalyzeCode.FindStringPattern = new Regex(@"^\s*//=findstring\((?<FindText>.+)\);?", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript);
        }
    }
}
