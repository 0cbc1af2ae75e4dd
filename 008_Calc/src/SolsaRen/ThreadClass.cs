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

        private ThreadOutputWithVariablesDelegate m_Output;
        public event ThreadOutputWithVariablesDelegate Output
        {
            add { }
            remove { }
        }

        /// <summary>
        /// 带状态值调用
        /// </summary>
        /// <param name="state"></param>
        public object Run(object state)
        {
            return null;
        }
        /// <summary>
        /// 带状态值调用
        /// </summary>
        /// <param name="state"></param>
        public void Run2(object state)
        {

        }

        /// <summary>
        /// 线程主体
        /// </summary>
        public void Run1()
        {
        }
    }
}
