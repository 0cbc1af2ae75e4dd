/*
 * Starts an external program, can wait for it and capture its output, and can end it together with
 * its child processes. Process builds the start settings from the arguments, starts the program
 * and sets its priority. It then waits according to the third argument while the two DataReceived
 * handlers append redirected lines to m_OutputInfo and m_ErrorInfo, and it copies those fields
 * into the out variables after the wait. After a timed wait, FindAndKillPro ends the process tree:
 * killPro walks it depth first through getParentPro, which asks WMI for each process's parent id.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Management;
using SolsaRen;
using CrazyRobotTools;

namespace CR_Plugin
{
    /// <summary>
    /// 运行语句
    /// </summary>
    public class Command : CRPlugin
    {
        #region 局部变量
        /// <summary>
        /// Holds standard output for the current run; Process clears it before starting, so text
        /// from one run never mixes with the previous one.
        /// </summary>
        private string m_OutputInfo;
        /// <summary>
        /// Holds standard error for the current run and is filled only when a second out argument
        /// exists.
        /// </summary>
        private string m_ErrorInfo;
        #endregion

        #region 外观部分

        /// <summary>
        /// 影响外观的属性：获取插件代码帮助语句
        /// </summary>
        public override string GetHelp
        {
            get
            {
                return
@"Command(运行程序路径[,运行程序参数[,等待进程结束的毫秒数:0代表一直等待[,1-6[,编辑器需要隐藏窗口]]]][,out 输出结果[,out 错误结果]]);";
            }
        }

        /// <summary>
        /// 获取命令用来解析参数的表达式
        /// </summary>
        public override string ExpressionReg
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// 影响外观的属性：获取插件名
        /// </summary>
        public override string PluginName
        {
            get { return "Command"; }
        }

        /// <summary>
        /// 影响外观的属性：获取插件描述
        /// </summary>
        public override string Intro
        {
            get { return "运行一条命令"; }
        }
        #endregion

        #region 执行部分

        /// <summary>
        /// 处理外部命令或事件
        /// </summary>
        /// <returns>是否处理成功</returns>
        protected override bool Process()
        {
            m_OutputInfo = string.Empty;
            m_ErrorInfo = string.Empty;
            Process Pro = new Process();
            try
            {
                // The program path is resolved against the application's base directory: a rooted
                // path such as C:\tools\a.exe replaces the base, while tools\a.exe becomes a file
                // under it.
                Pro.StartInfo.FileName = System.IO.Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, ParamValues[0].toString());
                if (ParamValues.Length > 1)
                {
                    Pro.StartInfo.Arguments = string.Format("{0}", ParamValues[1].toString());
                }
                // Redirection needs UseShellExecute to be false, so the shell is used only when no
                // output is wanted; the first out argument captures standard output and a second
                // one captures standard error.
                if (OutParamNames.Length == 0)
                {
                    Pro.StartInfo.UseShellExecute = true;
                }
                else
                {
                    Pro.StartInfo.UseShellExecute = false;

                    if (OutParamNames.Length != 0)
                    {
                        Pro.StartInfo.RedirectStandardOutput = true;
                        Pro.OutputDataReceived += new DataReceivedEventHandler(proc_OutputDataReceived);
                    }

                    if (OutParamNames.Length > 1)
                    {
                        Pro.StartInfo.RedirectStandardError = true;
                        Pro.ErrorDataReceived += new DataReceivedEventHandler(proc_ErrorDataReceived);
                    }
                }
                // Under the CR_Shell host the window is always hidden; other hosts hide it only
                // when the fifth argument converts to true.
                if (CRHost == CRHostType.CR_Shell)
                {
                    Pro.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    Pro.StartInfo.CreateNoWindow = true;

                }
                else
                {
                    bool hide = false;
                    if (ParamValues.Length > 4)
                    {
                        hide = ParamValues[4].toBoolean();
                    }
                    if (hide)
                    {
                        Pro.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        Pro.StartInfo.CreateNoWindow = true;
                    }
                }
                // A priority can only be set on a running process, so it is applied after Start; a
                // failure while setting it is reported but does not stop the statement.
                Pro.Start();
                try
                {
                    if (ParamValues.Length > 3)
                    {
                        //确定优先级
                        if (ParamValues[3].toInt() == 1)
                        {
                            // Values 1 to 6 run from RealTime down to Idle, so 4 gives the usual
                            // Normal class.
                            Pro.PriorityClass = ProcessPriorityClass.RealTime;
                        }
                        else if (ParamValues[3].toInt() == 2)
                        {
                            Pro.PriorityClass = ProcessPriorityClass.High;
                        }
                        else if (ParamValues[3].toInt() == 3)
                        {
                            Pro.PriorityClass = ProcessPriorityClass.AboveNormal;
                        }
                        else if (ParamValues[3].toInt() == 4)
                        {
                            Pro.PriorityClass = ProcessPriorityClass.Normal;
                        }
                        else if (ParamValues[3].toInt() == 5)
                        {
                            Pro.PriorityClass = ProcessPriorityClass.BelowNormal;
                        }
                        else if (ParamValues[3].toInt() == 6)
                        {
                            Pro.PriorityClass = ProcessPriorityClass.Idle;
                        }
                        else
                        {
                            WriteError("执行命令出错", "优先级只能是1-6之间的数字");
                        }

                    }
                }
                catch (Exception ex)
                {
                    WriteError("执行命令出错", ex.Message);
                }
                // Output is read when a wait time is given or an out parameter is; without a wait
                // time the out parameters wait for the process to end.
                if (ParamValues.Length > 2 || OutParamNames.Length != 0)
                {
                    if (OutParamNames.Length != 0)
                    {
                        // Asynchronous reading must begin after Start and before the wait, so the
                        // handlers receive lines while the program runs.
                        Pro.BeginOutputReadLine();
                    }
                    if (OutParamNames.Length > 1)
                    {
                        Pro.BeginErrorReadLine();
                    }
                    // Example: Command("a.exe", "", 3000) waits at most three seconds, while -1
                    // returns at once and the out arguments get only the text appended so far,
                    // often none.
                    int waittime = ParamValues.Length > 2 ? Convert.ToInt32(ParamValues[2]) : 0;
                    //0代表永远等待
                    if (waittime == 0)
                    {
                        Pro.WaitForExit();
                    }
                    //-1代表不理睬
                    else if (waittime == -1)
                    {
                        
                    }
                    //其他代表等待
                    else
                    {
                        // Once the process has exited, WaitForExit() also waits for the last
                        // redirected lines to reach the handlers.
                        if (Pro.WaitForExit(waittime)) Pro.WaitForExit();
                        // The tree is ended after every timed wait, whether or not the program has
                        // finished, and killPro first gives each process five seconds to exit on
                        // its own.
                        FindAndKillPro(Pro.Id);
                    }
                    if (OutParamNames.Length != 0)
                    {
                        Variables[OutParamNames[0]] = m_OutputInfo;
                    }
                    if (OutParamNames.Length > 1)
                    {
                        Variables[OutParamNames[1]] = m_ErrorInfo;
                    }
                }
                // Only an explicit wait time other than -1 passes the process to AddProcess.
                if (ParamValues.Length > 2 && Convert.ToInt32(ParamValues[2]) != -1)
                {
                    AddProcess(Pro);
                }
            }
            catch (Exception exp)
            {
                WriteError("执行命令出错", exp.Message);
                return false;
            }

            FirstOutput();
            return true;
        }

        /// <summary>
        /// 检查参数是否标识符
        /// </summary>
        /// <returns>检查通过，返回真；否则返回假。</returns>
        public override bool Check()
        {
            return true;
        }

        /// <summary>
        /// 影响外观的属性：显示配置窗口
        /// </summary>            
        /// <param name="InputElement">输入列表</param>
        /// <param name="m_CommandLine">当前语句</param>
        /// <returns>返回语句</returns>
        public override string ShowConfigDialog(string[] InputElement, string m_CommandLine)
        {
            return null;
        }

        void proc_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // A null Data marks the end of the stream; empty lines are dropped and the rest are
            // joined with no separator, so the lines "a" and "b" give "ab".
            if (!string.IsNullOrEmpty(e.Data))
            {
                // The handlers run on pool threads; output that arrives after a timed wait has
                // ended with the process still running is not in the result.
                m_OutputInfo += e.Data;
            }
        }
        /// <summary>
        /// Works like proc_OutputDataReceived, joining standard error lines in the same way.
        /// </summary>
        void proc_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Data))
            {
                m_ErrorInfo += e.Data;
            }
        }
        /// <summary>
        /// 强行停止子程序
        /// </summary>
        public override void StopChild()
        {
            return;
        }

        /// <summary>
        /// 查找并结束某个进程
        /// </summary>
        /// <param name="id">进程ID</param>
        public static void FindAndKillPro(int id)
        {
            killPro(id);
        }

        /// <summary>
        /// 查找并结束某个进程
        /// </summary>
        /// <param name="name">进程名字</param>
        public static void FindAndKillPro(string name)
        {
            // Every process whose name or main window title starts with name is ended along with
            // its children; the comparison is case-sensitive under the current culture, so "note"
            // matches a process named notepad.
            foreach (Process pro in System.Diagnostics.Process.GetProcesses())
            {
                if (pro.ProcessName.StartsWith(name, StringComparison.CurrentCulture) || pro.MainWindowTitle.StartsWith(name, StringComparison.CurrentCulture))
                {
                    killPro(pro.Id);
                }
            }
        }
        /// <summary>
        /// 杀死进程
        /// </summary>
        /// <param name="pid">pid值</param>
        /// <returns>结束成功返回真，发生异常返回假</returns>
        private static bool killPro(int pid)
        {
            // Children are ended before their parent, recursing through the whole tree, and each
            // level lists all processes and makes one WMI query per running process.
            try
            {
                Process[] pros = System.Diagnostics.Process.GetProcesses();
                for (int i = 0; i < pros.Length; i++)
                {
                    if (getParentPro(pros[i].Id) == pid)
                    {
                        killPro(pros[i].Id);
                    }
                }

                // GetProcessById throws when pid is no longer running; that exception, like every
                // other one here, is swallowed, and the method returns true in every case.
                Process pro = System.Diagnostics.Process.GetProcessById(pid);
                //5秒内等不到自己退出，就把它杀掉
                if (pro.WaitForExit(5000) == false && pro != null && pro.HasExited == false)
                {
                    try
                    {
                        pro.Kill();
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            return true;
        }
        /// <summary>
        /// 根据进程的Id获取父进村的Id
        /// </summary>
        /// <param name="Id">当前进程的Id(必须是为整形)</param>
        /// <returns>返回父进程的Id</returns>
        private static int getParentPro(int Id)
        {
            // The WMI object path selects the Win32_Process instance whose Handle, the process id
            // as text, matches; invariant-culture formatting keeps the digits plain.
            ManagementObject mo = new ManagementObject("win32_process.handle='" + Id.ToString(CultureInfo.InvariantCulture) + "'");
            try
            {
                mo.Get();

            }
            catch (ManagementException)
            {
                mo.Dispose();
                // Get fails for a process that has already exited, and the -1 returned matches no
                // real process id, so killPro skips it.
                return -1;
            }

            Int32 parentId = Convert.ToInt32(mo["ParentProcessId"], CultureInfo.InvariantCulture);
            mo.Dispose();
            return (parentId);
        }
        #endregion
    }
}
