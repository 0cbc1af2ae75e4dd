/*
 * Wraps one script run for a worker thread and offers three entry points in different delegate
 * shapes. Run matches SmartThreadPool's object-in, object-out work item callback. Run2 has the
 * void(object) shape of WaitCallback and ParameterizedThreadStart, and Run1 has the parameterless
 * ThreadStart shape.
 */
using CrazyRobotTools;
using Calc.AST;
using Calc.Interpreter;
using Calc.Interpreter.Var;
using Calc.Parser;
using Calc;


namespace SolsaRen
{
    public class ThreadClass
    {
        /// <summary>
        /// This is a public field, so the code that queues the work can set the CRVariable before a
        /// Run method starts and read it afterwards.
        /// </summary>
        public CRVariable Variables;

        /// <summary>
        /// Run1运行的模块
        /// </summary>
        public CRPlugin FirstCRPlugin;

        private ThreadOutputWithVariablesDelegate m_Output;
        public event ThreadOutputWithVariablesDelegate Output
        {
            add { m_Output += value; }
            remove { m_Output -= value; }
        }

        /// <summary>
        /// 带状态值调用
        /// </summary>
        /// <param name="state"></param>
        public object Run(object state)
        {
            Run2(state);
            return Variables;
        }
        /// <summary>
        /// 带状态值调用
        /// </summary>
        /// <param name="state"></param>
        public void Run2(object state)
        {
            if (Variables == null)
                Variables = new CRVariable();
            CRPlugin m_Plugin = (CRPlugin)state;
            m_Plugin.Input(null, Variables);
            m_Plugin.Run();
            if (m_Output != null)
                m_Output(Variables);
        }

        /// <summary>
        /// 线程主体
        /// </summary>
        public void Run1()
        {
            Run2(FirstCRPlugin);
        }
    }
}
