/*
 * Defines the callback signatures a module uses to talk to its host, and the abstract base class
 * that every module derives from. Modules are created by name from a shared list of prototypes.
 * Each one receives its predecessor and variable environment through Input, and a subclass passes
 * that environment on by calling FirstOutput or SecondOutput. These hand it either to a linked
 * output module or to the Output (or Output2) subscribers. Start, stop, text, image, file path and
 * run-another-script requests all go through events that are skipped when nobody has subscribed.
 * An error marks the module stopped before its message is written. Static members (temp path,
 * thread pool and the per-class-ID reset events) are shared by every module in the process.
 */
using System;
using System.Collections.Generic;
using Calc.Interpreter;
using Calc.Interpreter.Var;
using CrazyRobotTools;
using System.Diagnostics;
using System.Threading;
using Amib.Threading;
using System.Runtime.Remoting.Contexts;
using System.Collections;

namespace SolsaRen
{
    /// <summary>
    /// 委托函数:
    /// 得到路径
    /// </summary>
    /// <returns>CR文件的路径</returns>
    public delegate string GetCRFilePathDelegate();
    /// <summary>
    /// 委托函数:说明当前这个对象已经启动
    /// </summary>
    /// <param name="m_Object"></param>
    public delegate void IamStartDelegate(CRPlugin m_Object);
    /// <summary>
    /// 委托函数:说明当前这个对象已经停止
    /// </summary>
    /// <param name="m_Object"></param>
    public delegate void IamStopDelegate(CRPlugin m_Object);
    /// <summary>
    /// 委托函数:设置为强行停止
    /// </summary>
    /// <param name="m_Object"></param>
    public delegate void IamErrorDelegate(CRPlugin m_Object);
    /// <summary>
    /// 委托函数:触发CRPlugin的输出,这样可以顺着输入到下一个CRPlugin
    /// </summary>
    public delegate void OutputWithVariablesDelegate(CRVariable o);
    /// <summary>
    /// 委托函数:触发IStartRunCRFun函数,比如执行for循环语句,那么就是循环模块类(因为需要显示行号)需要做到,触发模块继续计算
    /// </summary>
    /// <param name="m_CRPlugin">包含预告类</param>
    /// <param name="m_AnalyzeCode">代码块</param>
    /// <param name="m_CRVariable">执行环境,所有预告类参数都要传入</param>
    /// <param name="m_CRFilename">CR脚本名</param>
    /// <param name="m_BreakPointFun">断点</param>
    /// <param name="IStartRunCRFun">启动预告类函数(循环类需要启动)</param>
    /// <param name="WriteLineFun">WriteLine输出</param>
    /// <param name="WriteFun">Write输出</param>
    /// <returns>返回该执行类的运行完后占用的行数</returns>
    public delegate IList<int> IStartRunCRDelegate(CRPlugin m_CRPlugin, AnalyzeCode m_AnalyzeCode, CRVariable m_CRVariable, string m_CRFileName, ref BreakPointPauseDelegate m_BreakPointFun, ref IStartRunCRDelegate IStartRunCRFun, ref WriteLineDelegate WriteLineFun, ref WriteDelegate WriteFun);
    /// <summary>
    /// 委托函数:断点结果
    /// </summary>
    /// <param name="message">断点信息</param>
    /// <param name="m_WaitHandle">等待处理信号</param>
    /// <param name="_Result">用户选择的回应</param>
    public delegate void BreakPointPauseDelegate(string message, EventWaitHandle m_WaitHandle, ref bool _Result);
    /// <summary>
    /// 委托函数:单行输出
    /// </summary>
    /// <param name="message">输出的信息</param>
    public delegate void WriteLineDelegate(string message);
    /// <summary>
    /// 委托函数:常规输出
    /// </summary>
    /// <param name="message">输出的信息</param>
    public delegate void WriteDelegate(string message);
    /// <summary>
    /// 委托函数:画图输出
    /// </summary>
    /// <param name="message">输出的信息</param>
    public delegate void DrawImageDelegate(object message);
    /// <summary>
    /// 委托函数:打断WriteLine的当前输出,用来输出换行信息
    /// </summary>
    public delegate void ClearWriteLineDelegate();
    /// <summary>
    /// 委托函数:运行指定CR文件
    /// </summary>
    /// <param name="_ClassName">CR文件的类名</param>
    /// <param name="_ArgFile">参数文档名</param>
    public delegate void RunCRDelegate(string _ClassName, string _ArgFile);


    /// <summary>
    /// 设置最大运行线程数函数
    /// </summary>
    /// <param name="maxThreadCount">线程数</param>
    public delegate void SetMaxRunningCountDelegate(int maxThreadCount);
    /// <summary>
    /// 获得某个classid的等待任务数
    /// </summary>
    /// <param name="classid">类名</param>
    /// <returns>等待任务数</returns>
    public delegate int ServerGetWaitingTaskCountDelegate(string classid);
    /// <summary>
    /// 清除服务器队列
    /// </summary>
    /// <param name="crClassNameArray">类名数组</param>
    public delegate void ClearCrFromServerQueueDelegate(string[] crClassNameArray);
    /// <summary>
    /// 保存messageQueueObject到数据库
    /// </summary>
    /// <param name="messageQueueObject">消息对象</param>
    public delegate void SaveMessageQueueObjectDelegate(MessageQueueObject messageQueueObject);
    /// <summary>
    /// 委托函数:最后一个模块运行完毕
    /// </summary>
    /// <param name="PreviousCRPlugin">最后一个模块</param>
    /// <param name="Variables">环境参数</param>
    public delegate void OutputDelegate(CRPlugin PreviousCRPlugin, CRVariable Variables);
    /// <summary>
    /// 委托函数:线程运行完毕后的输出
    /// </summary>
    public delegate void ThreadOutputWithVariablesDelegate(CRVariable o);
    /// <summary>
    /// 委托函数:解锁等待数量小于某个插件数量的所有插件
    /// </summary>
    public delegate void UnlockWaitingTaskCountSmallerThanDelegate(string classid, int waittingCount, int runningCount);
    /// <summary>
    /// 委托函数:一个参数,一个返回值
    /// </summary>
    public delegate TResult Function<T, TResult>(T arg);

    /// <summary>
    /// 模块类,存储预告类,是最基本的一个类
    /// </summary>
    public abstract class CRPlugin
    {
        #region 重要回调函数
        /// <summary>
        /// The constructor sets this to true. It is private with only a getter exposed, so nothing
        /// in this class sets it back, and subclasses can only read it through
        /// CirculationIsNewStart.
        /// </summary>
        private bool m_CirculationIsNewStart = false;
        protected bool CirculationIsNewStart
        {
            get
            {
                return m_CirculationIsNewStart;
            }
        }
        /// <summary>
        /// CR运行中强制停止,结束当前正在运行的类
        /// </summary>
        public virtual void Stop()
        {

        }

        /// <summary>
        /// 停止子模块类
        /// </summary>
        public abstract void StopChild();

        /// <summary>
        /// 使用者禁止运行某类
        /// </summary>
        public virtual void Release()
        {

        }

        /// <summary>
        /// 输出委托函数
        /// </summary>
        private event OutputWithVariablesDelegate m_OutputDelegate;
        /// <summary>
        /// The explicit add and remove route subscribers into the private m_OutputDelegate field.
        /// This lets the class invoke that list from FirstOutput and wipe it in
        /// ClearOutputDelegate, while outside code can only subscribe or unsubscribe.
        /// </summary>
        public event OutputWithVariablesDelegate Output
        {
            add { m_OutputDelegate += value; }
            remove { m_OutputDelegate -= value; }
        }

        private event OutputWithVariablesDelegate m_Output2Delegate;
        /// <summary>
        /// Subscribers are kept in m_Output2Delegate, apart from Output, so ClearOutputDelegate
        /// leaves them in place.
        /// </summary>
        public event OutputWithVariablesDelegate Output2
        {
            add { m_Output2Delegate += value; }
            remove { m_Output2Delegate -= value; }
        }
        /// <summary>
        /// 行数
        /// </summary>
        public int PluginAtLine { get; set; }

        /// <summary>
        /// 真实行
        /// </summary>
        public int PluginRealLine { get; set; }
        /// <summary>
        /// 是否直接改变了Output,比如以前的模块已经改变了Output,那么下一个模块要使用的话,需要判断
        /// </summary>
        public bool CanChangeOutput { get; set; }

        /// <summary>
        /// 参数值
        /// </summary>
        public Variable[] ParamValues;
        /// <summary>
        /// 参数名
        /// </summary>
        public string[] ParamNames;
        /// <summary>
        /// 输出参数名
        /// </summary>
        public string[] OutParamNames;
        /// <summary>
        /// 对象参数
        /// </summary>
        public string[] ObjectParams;

        /// <summary>
        /// 计算表达式,学习DLL文件一定要理解这几个属性的意义
        /// </summary>
        public string ProcessSource { get; set; }

        /// <summary>
        /// 表达式
        /// </summary>
        public string ReleaseSource { get; set; }

        /// <summary>
        /// 域内字段代码段
        /// </summary>
        public string FieldSource { get; set; }

        /// <summary>
        /// 静态域内字段代码段
        /// </summary>
        public string StaticFiledSource { get; set; }

        /// <summary>
        /// 整体表达式
        /// </summary>
        public string Expression { get; set; }

        /// <summary>
        /// 传递的参数变量
        /// </summary>
        public CRVariable Variables { get; set; }

   
        /// <summary>
        /// 输出函数,每个CRPlugin_XX插件首先需要导出2个函数,一个是iPluginRun,一个是iPluginCheck
        /// 这2个函数用来初始化ProcessSource,ReleaseSource,FieldSource三个代码,以及Expression表达式
        /// 每个CRPlugin对象都需要实现Check和Process这2个方法,他们都是在DLL那边调用的
        /// </summary>
        public abstract bool Check();
        /// <summary>
        /// Protected, unlike the public Check, so processing can only be started from inside the
        /// module's own class hierarchy.
        /// </summary>
        protected abstract bool Process();
        public abstract string ShowConfigDialog(string[] InputElement, string m_CommandLine);

     

        /// <summary>
        /// 前一个模块类
        /// </summary>
        protected CRPlugin PreviousCRPlugin { get; set; }
        /// <summary>
        /// 第一个模块类
        /// </summary>
        public CRPlugin FirstCRPlugin { get; set; }
        /// <summary>
        /// 我是否希望,在Input传入参数之前,先赋值参数?
        /// 比如IF类,entity类,这样可以实现自动转换类型的目的
        /// 或者实现更多功能
        /// </summary>
        protected bool WannerAutoComputParams { get; set; }
        /// <summary>
        /// 是否只有在内部类才能运行
        /// </summary>
        protected bool OnlyRunAsInner { get; set; }
        
        /// <summary>
        /// 类ID
        /// </summary>
        public string CRClassID { get; set; }


        /// <summary>
        /// 设置CR文件路径, 以前是通过RUNCR的时候设置的文件名堆栈,这样能够确保执行正确的CR文件
        /// 但是还是也可能出现类名相同导致执行错误的hole,所以想到个办法是必须指定CR文件的路径
        /// </summary>
        public string CRFilePath
        {
            get
            {
                // Asks the host through the GetCRFilePath event, and returns null when nothing has
                // subscribed. With several handlers, the value of the last one invoked is
                // returned, as with any multicast delegate that has a return value.
                if (GetCRFilePath != null)
                    return GetCRFilePath();
                return null;
            }
        }
        /// <summary>
        /// 是否开辟新线程
        /// </summary>
        public bool OpenNewThread { get; set; }
        /// <summary>
        /// 是否截取WaitTaskCount的事件
        /// </summary>
        public bool CatchWaitTaskCountEvent { get; set; }
        /// <summary>
        /// 这个对象是否是从CR脚本输入的对象
        /// </summary>
        public bool IsFromCR { get; set; }
        /// <summary>
        /// 这个预告类及其以下的预告类是否是通过SyntaxGroup等方式初始化时输入的对象
        /// 否则就是从CR脚本输入
        /// </summary>
        public bool IsInnerCR { get; set; }
        /// <summary>
        /// 是否是SyntaxGroup形式的CRPlugin
        /// </summary>
        public bool IsFlowSyntax { get; protected set; }
        /// <summary>
        /// 是否是SyntaxGroup的开头位置
        /// </summary>
        public SyntaxGroupPostionTagType SyntaxGroupPositionTag { get; protected set; }
        /// <summary>
        /// SyntaxGroup的名称
        /// </summary>
        public string SyntaxGroupName { get; protected set; }
        /// <summary>
        /// 一系列的SyntaxGroup格式
        /// </summary>
        public IList<FlowSyntax> FlowSyntaxs { get; protected set; }
        /// <summary>
        /// 开始位置的SyntaxGroup启动的CRPlugin
        /// </summary>
        public CRPlugin StartSyntaxCRPlugin { get; set; }
        /// <summary>
        /// 结束位置SyntaxGroup启动的CRPlugin
        /// </summary>
        public CRPlugin EndSyntaxCRPlugin { get; set; }

        /// <summary>
        /// 一个Plugin是否带有两个输出
        /// A=List()[c:a,c:b];
        /// 其中FirstOuput符号是:
        /// </summary>
        public CRPlugin FirstOuputCRPlugin { get; set; }
        /// <summary>
        /// 第二个输出符号是;
        /// </summary>
        public CRPlugin SecondOutputCRPlugin { get; set; }

        /// <summary>
        /// Crazyrobot宿主的类型? 工具类型
        /// </summary>
        public CRHostType CRHost { get; set; }
        /// <summary>
        /// CrazyRobot的宿主, 指明是CrazyRobot工具自己, 还是CrazyRobot客户端接口 或者其他 等等
        /// </summary>
        public object Host { get; set; }

        #region 处理GetCRFilePath委托函数
        /// <summary>
        /// (GetCRFilePath)获得CR文件的位置,首先,自己当然是不知道 的
        /// 需要调用者传出来, 
        /// </summary>
        public event GetCRFilePathDelegate GetCRFilePath;
        #endregion

        #region 处理IAmStart
        public event IamStartDelegate IAmStart;
        /// <summary>
        /// 设置模块类启动
        /// </summary>
        /// <param name="m_Object"></param>
        protected void IAmStartFun(CRPlugin m_Object)
        {
            // Raised only when a handler is attached, so a module with no host starts silently.
            if (IAmStart != null)
                IAmStart(m_Object);
        }
        #endregion

        #region 处理IamStop
        public event IamStopDelegate IAmStop;
        /// <summary>
        /// 设置模块类停止
        /// </summary>
        /// <param name="m_Object"></param>
        protected void IAmStopFun(CRPlugin m_Object)
        {
            // Stop handlers run first and Stopped is set afterwards, so a handler still sees the
            // value Stopped had before this call. Stopped is set even when nobody listens, and
            // nothing shown ever sets it back to false.
            if (IAmStop != null)
                IAmStop(m_Object);
            this.Stopped = true;
        }
        #region 发生意外终止
        public event IamErrorDelegate IAmError;
        /// <summary>
        /// 处理IStartRunCR
        /// </summary>
        public event IStartRunCRDelegate IStartRunCR;
        /// <summary>
        /// 当模块强行启动IStartRunCR函数前,首先需要调用本函数
        /// 他会判断强制启动后的环境变量参数符合当前模块类的要求的参数
        /// </summary>
        /// <param name="m_CRPlugin">模块类</param>
        /// <param name="m_AnalyzeCode">强制启动的代码块</param>
        /// <param name="m_CRVariable">当前环境</param>
        /// <returns></returns>
        protected IList<int> CRPluginIStartRunCR(CRPlugin m_CRPlugin, AnalyzeCode m_AnalyzeCode,
            CRVariable m_CRVariable, string m_CRFileName, ref BreakPointPauseDelegate m_BreakPointFun, ref IStartRunCRDelegate IStartRunCRFun, ref WriteLineDelegate WriteLineFun, ref WriteDelegate WriteFun)
        {
            // Calls the supplied delegate directly with every argument and passes the ref
            // parameters through. Any breakpoint, start-run, WriteLine or Write handler the callee
            // swaps in is therefore visible to this method's caller. The delegate also receives a
            // reference to itself, so it can start nested runs the same way. The returned list
            // comes back untouched, and a null IStartRunCRFun throws NullReferenceException.
            return IStartRunCRFun(m_CRPlugin, m_AnalyzeCode, m_CRVariable, m_CRFileName, ref m_BreakPointFun, ref IStartRunCRFun, ref WriteLineFun, ref WriteFun);
        }

        /// <summary>
        /// Raised by RunCR to ask the host to run another script class.
        /// </summary>
        public event RunCRDelegate LocalRunCR;
        #endregion

        #endregion

        #endregion

        #region 处理断点,回馈,以及输出

        /// <summary>
        /// 显示断点提示
        /// </summary>
        public event BreakPointPauseDelegate IAmBreakPoint;
        /// <summary>
        /// 断点
        /// </summary>
        public bool HasBreakPoint { get; set; }
        #endregion

        #region 输出给宿主WinForm窗体的函数
        /// <summary>
        /// Each output event below has a helper that checks for a subscriber first, so output is
        /// dropped rather than failing when no window or client is attached.
        /// </summary>
        public event WriteLineDelegate WriteLineOutput;
        protected void WriteLineExternal(string _message)
        {
            if (WriteLineOutput != null)
                WriteLineOutput(_message);
        }
        public event WriteDelegate WriteOutput;
        protected void WriteExternal(string _message)
        {
            if (WriteOutput != null)
                WriteOutput(_message);
        }
        /// <summary>
        /// Images travel as plain object, so the handler has to know the concrete type it is given
        /// in order to draw it.
        /// </summary>
        public event DrawImageDelegate DrawImageOutput;
        protected void DrawImageExternal(object m_Image)
        {
            if (DrawImageOutput != null)
                DrawImageOutput(m_Image);
        }
        /// <summary>
        /// 切断现有的Write或WriteLine输出
        /// </summary>
        public event ClearWriteLineDelegate ClearWriteLineOutput;
        /// <summary>
        /// Breaks off the current Write or WriteLine stream so that following text starts fresh; it
        /// does nothing when no handler is attached.
        /// </summary>
        protected void ClearWriteLineExternal()
        {
            if (ClearWriteLineOutput != null)
                ClearWriteLineOutput();
        }
        #endregion

        /// <summary>
        /// 是否停止
        /// </summary>
        public bool Stopped { get; private set; }

        /// <summary>
        /// 按名称从模块类列表中创建新的模块类
        /// </summary>
        /// <param name="_Name">模块类名称</param>
        /// <param name="_Expression">表达式</param>
        /// <param name="_Line">行数</param>
        /// <param name="_RealLine">真实行</param>
        /// <returns>新的模块类,找不到时为null</returns>
        public CRPlugin CreateObject(string _Name, string _Expression, int _Line, int _RealLine)
        {
            // Convenience overload that lets the new module change Output by default.
            return CreateObject(_Name, _Expression, _Line, _RealLine, true);
        }

        /// <summary>
        /// 按名称从模块类列表中创建新的模块类
        /// </summary>
        /// <param name="_Name">模块类名称</param>
        /// <param name="_Expression">表达式</param>
        /// <param name="_Line">行数</param>
        /// <param name="_RealLine">真实行</param>
        /// <param name="_CanChangeOutput">是否直接改变了Output</param>
        /// <returns>新的模块类,找不到时为null</returns>
        public CRPlugin CreateObject(string _Name, string _Expression, int _Line, int _RealLine, bool _CanChangeOutput)
        {
            // Without a prototype list no module can be created, so the result is null, exactly as
            // when no name matches.
            if (CRPluginList == null)
                return null;
            // A linear scan over the prototype list. The first module whose PluginName equals the
            // requested name wins, using the ordinal, case-sensitive string comparison of ==, so
            // later duplicates are never reached. For example, with the list [Print, If, Print]
            // and the name "Print", the type of the first entry is instantiated.
            foreach (CRPlugin m_Plugin in CRPluginList)
            {
                if (m_Plugin.PluginName == _Name)
                {
                    // A fresh instance of the prototype's runtime type is built through its public
                    // parameterless constructor, so each script line gets its own state instead of
                    // sharing the prototype. A type without such a constructor makes Activator
                    // throw MissingMethodException. Only the values assigned below are carried
                    // over, and no event subscriptions are copied from the prototype.
                    CRPlugin m_NewPlugin = (CRPlugin)Activator.CreateInstance(m_Plugin.GetType());
                    m_NewPlugin.Expression = _Expression;
                    m_NewPlugin.PluginAtLine = _Line;
                    m_NewPlugin.PluginRealLine = _RealLine;
                    m_NewPlugin.CanChangeOutput = _CanChangeOutput;
                    // Sharing the same list reference lets the new module create further modules
                    // by name itself.
                    m_NewPlugin.CRPluginList = this.CRPluginList;
                    return m_NewPlugin;
                }
            }
            return null;
        }

        /// <summary>
        /// 运行模块:按Variables计算Expression中的参数,通知启动,遇到断点时暂停,然后Check和Process
        /// </summary>
        /// <returns>是否运行成功</returns>
        public bool Run()
        {
            try
            {
                AnalyzeParams m_Analyze = new AnalyzeParams { Input = this.Variables };
                m_Analyze.Analyze(this.Expression, out ParamValues, out OutParamNames, out ObjectParams);
            }
            catch (NoVariableException er)
            {
                this.WriteError("第" + PluginAtLine + "行参数错误", "没有定义的变量 " + er.VariableName);
                return false;
            }
            catch (Exception er)
            {
                this.WriteError("第" + PluginAtLine + "行参数错误", er.Message);
                return false;
            }
            IAmStartFun(this);
            if (HasBreakPoint && IAmBreakPoint != null)
            {
                bool m_Continue = true;
                using (EventWaitHandle m_WaitHandle = new ManualResetEvent(false))
                {
                    IAmBreakPoint("第" + PluginAtLine + "行断点: " + PluginName + "(" + Expression + ");", m_WaitHandle, ref m_Continue);
                    m_WaitHandle.WaitOne();
                }
                if (!m_Continue)
                    return false;
            }
            return Check() && Process();
        }

        /// <summary>
        /// 接收上一个模块的输入
        /// </summary>
        /// <param name="_PreviousCRPlugin">上一个模块</param>
        /// <param name="_Variables">环境参数</param>
        public void Input(CRPlugin _PreviousCRPlugin, CRVariable _Variables)
        { 
            // Only records the predecessor and the environment; no checking or processing happens
            // in this method.
            this.PreviousCRPlugin = _PreviousCRPlugin;
            // FirstOutput and SecondOutput forward whatever is stored here, so changes meant for
            // the next module have to be made on Variables before calling them.
            this.Variables = _Variables;
        }

 
        /// <summary>
        /// CR临时路径,用于存放各类临时文件
        /// </summary>
        public static string CRTempPath { get; set; }
        /// <summary>
        /// 非常有用的一个线程池
        /// </summary>
        public static SmartThreadPool CustomThreadPool { get; set; }

        #region 控制CR中可以包含多少个模块类
        /// <summary>
        /// CR中各个环节模块类
        /// 可以使用插件方式引入更多功能
        /// </summary>
        public IList<CRPlugin> CRPluginList { get; set; }

        /// <summary>
        /// 模块类的最后一个执行者的名称
        /// </summary>
        public string FinalPluginName { get; set; }
        /// <summary>
        /// 最后一个执行者的帮助函数
        /// </summary>
        public string FinalPluginHelp { get; set; }
        #endregion
        #region 重要属性
        /// <summary>
        /// 表达式匹配正则表达式
        /// </summary>
        public abstract string ExpressionReg { get; }
        /// <summary>
        /// 模块类帮助
        /// </summary>
        public abstract string GetHelp { get; }

        /// <summary>
        /// 模块类名称
        /// </summary>
        public abstract string PluginName { get; }

        /// <summary>
        /// 介绍
        /// </summary>
        public abstract string Intro { get; }

        /// <summary>
        /// 插件类型,模块类都是代码类型
        /// </summary>
        public virtual XCRPluginType PluginType { get { return XCRPluginType.Code; } }

        /// <summary>
        /// 插件的唯一长名称
        /// </summary>
        public virtual string PluginLongType { get { return GetType().FullName; } }
        #endregion

        #region 和文件读取,写入路径相关
        /// <summary>
        /// Crazy Robot 根目录
        /// </summary>
        public string CRPath
        {
            get
            {
                // Read from the process's current working directory on every access. It therefore
                // moves whenever the process changes its working directory, and need not match the
                // folder the executables live in.
                return System.Environment.CurrentDirectory;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        protected CRPlugin()
        { 
            // Every new module, including those made by CreateObject, starts with
            // CirculationIsNewStart true.
            m_CirculationIsNewStart = true;
        }
        #endregion

        #region 和预告类相关的存储方式

        public static Function<CRPlugin, DateTime> UpdateNextTime;


        /// <summary>
        /// 保存MessageQueueObject在插件中
        /// </summary>
        /// <param name="messageQueueObject"></param>
        protected void SaveMessageQueueObjectInPlugin(MessageQueueObject messageQueueObject)
        {
            if (SaveMessageQueueObject != null)
                SaveMessageQueueObject(messageQueueObject);
        }




        /// <summary>
        /// 设置最大运行线程数
        /// </summary>
        public SetMaxRunningCountDelegate SetMaxRunningCount;
        /// <summary>
        /// These are plain delegate fields rather than events. The host assigns them directly, any
        /// caller may replace or invoke them, and they stay null until assigned.
        /// </summary>
        public ServerGetWaitingTaskCountDelegate ServerGetWaitingTaskCount;
        /// <summary>
        /// 清除服务器队列
        /// </summary>
        /// <param name="crClassNameArray"></param>
        public ClearCrFromServerQueueDelegate ClearCrFromServerQueue;
        /// <summary>
        /// 保存MessageQueueObject
        /// </summary>
        public SaveMessageQueueObjectDelegate SaveMessageQueueObject;


        #endregion




        #region 涉及并行读取创建QueryContext的代码

        /// <summary>
        /// 解锁等待数量小于某个插件数量的所有插件
        /// </summary>
        /// <param name="classid"></param>
        public virtual void UnlockWaitingTaskCountSmallerThanPlugin(string classid, int waittingCount, int runningCount)
        {
        }

        /// <summary>
        /// 程序夯住的HASH集合变量
        /// </summary>
        private static Dictionary<string, ManualResetEventSlim> m_ClassIDResetEvents = new Dictionary<string, ManualResetEventSlim>();
        /// <summary>
        /// 获得分配给ClassID的一个System.Threading.ManualResetEventSlim类
        /// </summary>
        /// <param name="classID">ClassID</param>
        /// <returns>System.Threading.ManualResetEventSlim对象</returns>
        protected ManualResetEventSlim GetManualResetEventSlimByClassID(string classID)
        {
            // One reset event per class ID is kept in a static dictionary shared by every module
            // in the process, so modules with the same class ID wait on and signal the same
            // object. The first request creates the event unset, and later requests return that
            // same instance. A null class ID throws ArgumentNullException from the dictionary.
            // The lock lets modules on several pool threads ask at the same time.
            lock (m_ClassIDResetEvents)
            {
                if (m_ClassIDResetEvents.ContainsKey(classID))
                    return m_ClassIDResetEvents[classID];
                else
                {
                    ManualResetEventSlim m_Slim = new ManualResetEventSlim();
                    m_ClassIDResetEvents.Add(classID, m_Slim);
                    return m_Slim;
                }
            }
        }
        #endregion

        #region 包含进程启动过程中, 产生的新进程, 用来可以断开新进程等操作, 比如ftpTransferFile模块
        protected IList<Process> m_Processes = new List<Process>();

        protected void AddProcess(Process process)
        {
            m_Processes.Add(process);
        }

        public void ShowAllProcesses()
        {
            ShowProcesses(WindowApi.SW_SHOW);
        }

        public void HideAllProcesses()
        {
            ShowProcesses(WindowApi.SW_HIDE);
        }

        /// <summary>
        /// 对每个仍在运行的进程的主窗口执行ShowWindow
        /// </summary>
        private void ShowProcesses(uint nCmdShow)
        {
            foreach (Process m_Process in m_Processes)
            {
                if (m_Process.HasExited)
                    continue;
                IntPtr m_Handle = new MainWindowFinder().FindMainWindow(m_Process.Id);
                if (m_Handle != IntPtr.Zero)
                    WindowApi.ShowWindow(m_Handle, nCmdShow);
            }
        }
        #endregion

        #region 处理接口函数
        /// <summary>
        /// 使用CR文件运行其他文件类
        /// </summary>
        /// <param name="_ClassID">类名</param>
        /// <param name="_FileName">CR文件名</param>
        /// <param name="_ArgFile">可为空,CR参数文档</param>
        protected void RunCR(string _ClassID, string _FileName, string _ArgFile)
        {
            // Forwards the class ID and the argument file to the LocalRunCR handler; without a
            // handler the request is ignored.
            if (LocalRunCR != null)
                LocalRunCR(_ClassID, _ArgFile);
        }
        #endregion

        #region 处理输出Output,Output1,Output2
        protected void FirstOutput()
        {
            // If a first-output module is linked, the environment goes to it instead of to the
            // Output subscribers, never to both. The linked module receives this module's own
            // predecessor, not this module. Input only stores the values, so the linked module
            // still has to be run separately.
            if (this.FirstOuputCRPlugin != null)
            {
                this.FirstOuputCRPlugin.Input(this.PreviousCRPlugin, this.Variables);
            }
            else if (m_OutputDelegate != null)
                m_OutputDelegate(this.Variables);
        }

        protected void SecondOutput()
        {
            // Makes the same choice as FirstOutput, but with the second-output module. When none
            // is linked, the environment goes to the Output2 subscribers.
            if (SecondOutputCRPlugin != null)
                SecondOutputCRPlugin.Input(this.PreviousCRPlugin, this.Variables);
            else if (m_Output2Delegate != null)
                m_Output2Delegate(this.Variables);
        }

        /// <summary>
        /// 有些预告类需要清除掉输出结构
        /// </summary>
        public void ClearOutputDelegate()
        {
            // Drops every Output subscriber at once. Afterwards, FirstOutput passes nothing on
            // unless a module is linked; Output2 subscribers are kept.
            m_OutputDelegate = null;
        }

        #endregion

        #region 处理错误
        /// <summary>
        /// 报错机制
        /// </summary>
        /// <param name="m_ErrorTitle">错误标题</param>
        /// <param name="m_ErrorMessage">错误信息</param>
        protected void WriteError(string m_ErrorTitle, string m_ErrorMessage)
        {
            // For example, the title "Syntax" and the message "missing )" give "Syntax\r\nmissing
            // )".
            string message = m_ErrorTitle + "\r\n" + m_ErrorMessage;
            // Stopping comes before writing, so the stop handlers have run and Stopped is true by
            // the time the host shows the message.
            IAmStopFun(this);
            this.WriteLineExternal(message);
        }
        /// <summary>
        /// 报错机制
        /// </summary>
        /// <param name="m_ErrorPlugin">出错的模块</param>
        /// <param name="m_ErrorTitle">错误标题</param>
        /// <param name="m_ErrorMessage">错误理由</param>
        protected void WriteError(CRPlugin m_ErrorPlugin, string m_ErrorTitle, string m_ErrorMessage)
        {
            // The failing module's runtime type name is inserted between the title and the reason.
            // A module of type X with title T and reason R gives "T\r\nBegin to check module
            // X\r\nR". A null m_ErrorPlugin throws NullReferenceException before anything is
            // stopped or written.
            string message = m_ErrorTitle + "\r\n" +
                "Begin to check module " + m_ErrorPlugin.GetType().Name +
                "\r\n" + m_ErrorMessage;
            // The module that is stopped is this one, not m_ErrorPlugin, which only supplies the
            // type name shown in the message.
            IAmStopFun(this);
            this.WriteLineExternal(message);
        }
        #endregion
    }
}
