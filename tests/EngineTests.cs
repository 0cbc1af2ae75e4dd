using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Calc.AST;
using Calc.Interpreter;
using Calc.Interpreter.Var;
using PluginManager;
using SolsaRen;
using Xunit;

namespace Tests
{
    public class EngineTests
    {
        /// <summary>
        /// Evaluates one parameter expression and returns its first value, throwing away the out
        /// and obj name arrays. A null input becomes an empty CRVariable, so any name the
        /// expression uses must come from the caller; otherwise NoVariableException is raised, as
        /// ErrorsInExpressions checks.
        /// </summary>
        private static Variable Calc(string expression, CRVariable input = null)
        {
            Variable[] values;
            string[] outs, objs;
            new AnalyzeParams { Input = input ?? new CRVariable() }.Analyze(expression, out values, out outs, out objs);
            return values[0];
        }

        [Fact]
        public void VarIntAndVarDoubleArithmeticAndComparison()
        {
            Assert.Equal(5L, new VarInt(7).binaryOperation(ExpBinaryOperator.MINUS, new VarInt(2)).toInt());
            // VarInt division drops the fraction, so 7 / 2 yields 3 and not 3.5.
            Assert.Equal(3L, new VarInt(7).binaryOperation(ExpBinaryOperator.DIV, new VarInt(2)).toInt());
            // Comparisons on VarInt give an integer 1 or 0, which is why they are read with toInt.
            Assert.Equal(1L, new VarInt(3).binaryOperation(ExpBinaryOperator.GT, new VarInt(2)).toInt());
            Assert.Equal(0L, new VarInt(3).binaryOperation(ExpBinaryOperator.LTE, new VarInt(2)).toInt());
            Assert.Equal(-5L, new VarInt(5).unaryOperation(ExpUnaryOperator.NEGATIVE).toInt());
            // VarInt defines no operation with a string, so binaryOperation returns null here
            // instead of throwing.
            Assert.Null(new VarInt(1).binaryOperation(ExpBinaryOperator.PLUS, new VarString("2")));
            // EXP is the power operator: 2 ^ 3 gives 8.
            Assert.Equal(8.0, new VarDouble(2).binaryOperation(ExpBinaryOperator.EXP, new VarDouble(3)).toDouble());
            Assert.True(new VarDouble(2.5).binaryOperation(ExpBinaryOperator.GTE, new VarDouble(2.5)).toBoolean());
            Assert.False(new VarBool(true).binaryOperation(ExpBinaryOperator.AND, new VarBool(false)).toBoolean());
            // Inside a full expression a bool takes part in arithmetic with true counting as 1, so
            // 2.0 + true is 3.0.
            Assert.Equal(3.0, Calc("2.0 + true").toDouble());
        }

        [Fact]
        public void VarBoolAndVarDoubleEqualAnInstanceOfTheSameValue()
        {
            // The cast to object makes this call the Equals(object) override, so the check is
            // value equality between two separate instances, not reference identity.
            Assert.True(((object)new VarBool(true)).Equals(new VarBool(true)));
            Assert.True(((object)new VarDouble(2.5)).Equals(new VarDouble(2.5)));
            Assert.False(((object)new VarDouble(2.5)).Equals(new VarDouble(3)));
        }

        [Fact]
        public void DivisionByZero()
        {
            // Integer division by zero lets the runtime's DivideByZeroException through, while
            // VarDouble division and modulo by zero raise the engine's InterpreterException
            // instead of giving infinity or NaN.
            Assert.Throws<DivideByZeroException>(() => new VarInt(1).binaryOperation(ExpBinaryOperator.DIV, new VarInt(0)));
            Assert.Throws<InterpreterException>(() => new VarDouble(1).binaryOperation(ExpBinaryOperator.DIV, new VarDouble(0)));
            Assert.Throws<InterpreterException>(() => new VarDouble(1).binaryOperation(ExpBinaryOperator.MOD, new VarDouble(0)));
        }

        [Fact]
        public void VarStringConcatenatesAndCompares()
        {
            Assert.Equal("abcd", new VarString("ab").binaryOperation(ExpBinaryOperator.PLUS, new VarString("cd")).toString());
            // String equality is case-sensitive: "abc" against "ABC" gives 0.
            Assert.Equal(0L, new VarString("abc").binaryOperation(ExpBinaryOperator.EQUAL, new VarString("ABC")).toInt());
            // PLUS is defined between strings and MINUS is not, so MINUS returns null.
            Assert.Null(new VarString("a").binaryOperation(ExpBinaryOperator.MINUS, new VarString("b")));
        }

        [Fact]
        public void ExpressionsFollowPrecedence()
        {
            Assert.Equal(7L, Calc("1 + 2 * 3").toInt());
            Assert.Equal(9L, Calc("(1 + 2) * 3").toInt());
            // ^ binds tighter than unary minus, so -2.0 ^ 2 reads as -(2.0 ^ 2) and gives -4.0.
            Assert.Equal(-4.0, Calc("-2.0 ^ 2").toDouble());
            // One double operand is enough to make the division a double division: 5 / 2.0 is 2.5.
            Assert.Equal(2.5, Calc("5 / 2.0").toDouble());
            // Arithmetic binds before comparison, so this is (1 + 2) < 4, which gives 1.
            Assert.Equal(1L, Calc("1 + 2 < 4").toInt());
            Assert.True(Calc("!false && true || false").toBoolean());
            Assert.True(Calc("1 < 2 && !(3 == 4)").toBoolean());
            // % also works on doubles: 7.5 % 2 leaves 1.5.
            Assert.Equal(1.5, Calc("7.5 % 2").toDouble());
            // In the verbatim C# string the doubled quotes stand for one quote, so the script
            // expression is "C:\a" + 名字. The result shows that the backslash inside a script
            // string is kept as it is and that the variable's value, which begins with a quote, is
            // joined on unchanged.
            Assert.Equal(@"C:\a""b", Calc(@"""C:\a"" + 名字", new CRVariable { { "名字", "\"b" } }).toString());
            // An assignment is itself an expression, and its value is the assigned value: 4 * 3
            // gives 12.
            Assert.Equal(12L, Calc("x = 4 * 3").toInt());
        }

        [Fact]
        public void ParamsSplitIntoInOutAndObjectNames()
        {
            Variable[] values;
            string[] outs, objs;
            // Neither the comma inside the quoted string nor the one inside the parentheses splits
            // the parameters. obj marks an object name, and both out and 输出到 mark output names;
            // these come back apart from the values.
            new AnalyzeParams().Analyze(@"""a,(b"", (1 + 1) , obj 流, out 甲, 输出到 乙", out values, out outs, out objs);
            // (1 + 1) is evaluated, so the second value prints as 2.
            Assert.Equal(new[] { "a,(b", "2" }, values.Select(v => v.toString()));
            Assert.Equal(new[] { "甲", "乙" }, outs);
            Assert.Equal(new[] { "流" }, objs);
        }

        [Fact]
        public void ErrorsInExpressions()
        {
            // The parse error message quotes the text from the point where parsing failed, here
            // starting at * 2.
            var parse = Assert.Throws<InterpreterException>(() => Calc("1 + * 2"));
            Assert.Contains("* 2", parse.Message);
            // An unknown name raises NoVariableException, which carries that name.
            Assert.Equal("未定义", Assert.Throws<NoVariableException>(() => Calc("未定义 + 1")).VariableName);
            // The same int and string mix that makes VarInt.binaryOperation return null raises
            // InterpreterException inside a full expression.
            Assert.Throws<InterpreterException>(() => Calc("\"a\" + 1"));
            Assert.Throws<InterpreterException>(() => Calc("-\"a\""));
        }

        [Fact]
        public void GetValueConvertsCRVariableValues()
        {
            // GetValue maps CLR values to Var types: string to VarString, bool to VarBool, int and
            // long to integers, and double to a double.
            Assert.IsType<VarString>(AnalyzeParams.GetValue("x"));
            Assert.IsType<VarBool>(AnalyzeParams.GetValue(true));
            Assert.Equal(3L, ((Variable)AnalyzeParams.GetValue(3)).toInt());
            Assert.Equal(4L, ((Variable)AnalyzeParams.GetValue(4L)).toInt());
            Assert.Equal(1.5, ((Variable)AnalyzeParams.GetValue(1.5)).toDouble());
            // A type with no mapping of its own, here DateTime, falls back to a string value.
            Assert.Equal(VarType.STRING, ((Variable)AnalyzeParams.GetValue(new DateTime(2024, 1, 2))).Type);
            var same = new VarInt(1);
            // A value that is already a Variable comes back as the same instance, not as a copy.
            Assert.Same(same, AnalyzeParams.GetValue(same));
        }

        [Fact]
        public void CRVariableStoresWhatIsSetAndThrowsOnUnknownNames()
        {
            // Setting a name a second time overwrites it, and reading a name that was never set
            // throws.
            var vars = new CRVariable();
            vars["a"] = 1;
            vars["a"] = 2;
            Assert.Equal(2, vars["a"]);
            Assert.ThrowsAny<Exception>(() => vars["b"]);
        }

        [Fact]
        public void UnknownCommandSetsHasError()
        {
            // Lines are counted from 1, so the error for the second script line contains 第2行
            // together with the unknown command's name.
            ScriptHost.LoadPlugins();
            var code = new AnalyzeCode { Code = "GetFileExt(\"a.txt\", out e);\n不存在(1);" };
            code.Analyze();
            Assert.True(code.HasError);
            Assert.Contains("第2行", code.LastErrorMessage);
            Assert.Contains("不存在", code.LastErrorMessage);
        }

        [Fact]
        public void WriteErrorStopsTheChain()
        {
            string output;
            // DateAdd given "week" writes an error containing 输入的类型不对. Afterwards neither its own
            // output a nor the next line's b exists, so a written error ends the whole chain.
            var vars = ScriptHost.Run("DateAdd(\"2024-01-01\", \"week\", 1, out a);\nGetFileExt(\"a.txt\", out b);", out output);
            Assert.Contains("输入的类型不对", output);
            Assert.False(vars.ContainsKey("a") || vars.ContainsKey("b"));
            // A parameter that names an undefined variable is reported in the output in the same
            // way, with the name in the message.
            vars = ScriptHost.Run("GetFileExt(没有, out b);", out output);
            Assert.Contains("没有定义的变量 没有", output);
        }

        [Fact]
        public void ChainRaisesLastPluginRunnedAndThreadOutput()
        {
            ScriptHost.LoadPlugins();
            var code = new AnalyzeCode { Code = "// 注释\n\nGetFileExt(\"a.txt\", out e);\nGetFileExt(\"b\" + e, out f);" };
            CRPlugin last = null;
            // The callback receives the module that ran last together with the variables.
            code.LastPluginRunned = (p, v) => last = p;
            Assert.Equal(2, code.Analyze());
            Assert.Equal(4, code.m_LastPluginInfo.PluginAtLine);
            Assert.Same(code.CRPluginByEditorLine[3], code.m_FirstPluginInfo);
            CRVariable result = null;
            // Run1 starts from the FirstCRPlugin property, whereas Run and Run2 take the first
            // module as an argument.
            var thread = new ThreadClass { Variables = new CRVariable(), FirstCRPlugin = code.m_FirstPluginInfo };
            thread.Output += v => result = v;
            thread.Run1();
            Assert.Same(code.m_LastPluginInfo, last);
            Assert.Equal(".txt", result["f"]);
        }

        [Fact]
        public void BreakPointAnswerStopsOrContinues()
        {
            ScriptHost.LoadPlugins();
            // Runs the same one-line script twice, answering the break point first with false and
            // then with true.
            foreach (bool answer in new[] { false, true })
            {
                var code = new AnalyzeCode { Code = "GetFileExt(\"a.txt\", out e);", BreakPointLines = new List<int> { 1 } };
                string message = null;
                // The handler stores the pause message, writes the answer into the ref flag and
                // sets the wait handle it was given. The assertions below show that false skips
                // the module, leaving e unset, and true lets it run.
                code.BreakPointPause += (string m, System.Threading.EventWaitHandle h, ref bool r) => { message = m; r = answer; h.Set(); };
                code.Analyze();
                // Run returns the variables as object, hence the cast.
                var vars = new ThreadClass { Variables = new CRVariable() }.Run(code.m_FirstPluginInfo) as CRVariable;
                Assert.Contains("第1行", message);
                Assert.Equal(answer, vars.ContainsKey("e"));
            }
        }

        [Fact]
        public void QueueDelegatesAndUnlockEventReachTheModules()
        {
            ScriptHost.LoadPlugins();
            var code = new AnalyzeCode { Code = "GetFileExt(\"a.txt\", out e);" };
            // While the static SaveMessageQueueObject delegate is unset,
            // SaveMessageQueueObjectCode returns false.
            Assert.False(code.SaveMessageQueueObjectCode(new MessageQueueObject()));
            MessageQueueObject saved = null;
            // The delegate is static and shared by all AnalyzeCode instances, so it is set back to
            // null in finally, whatever the assertions do.
            AnalyzeCode.SaveMessageQueueObject = m => saved = m;
            try
            {
                var message = new MessageQueueObject("g", "c");
                Assert.True(code.SaveMessageQueueObjectCode(message));
                Assert.Same(message, saved);
                code.Analyze();
                // Analyze passes the delegate on to the modules it builds; the first module of the
                // chain holds it.
                Assert.NotNull(code.m_FirstPluginInfo.SaveMessageQueueObject);
            }
            finally { AnalyzeCode.SaveMessageQueueObject = null; }
            string unlocked = null;
            // The event receives the three arguments of UnlockWaitingTaskCountSmallerThan in
            // order; joined, they give id12.
            code.UnlockWaitingTaskCountSmallerThanPlugin += (c, w, r) => unlocked = c + w + r;
            code.UnlockWaitingTaskCountSmallerThan("id", 1, 2);
            Assert.Equal("id12", unlocked);
        }

        [Fact]
        public void PluginsManFiltersByAllowList()
        {
            // Modules come back in named groups, and the group CodeGenerators holds FileExist.
            var all = PluginsMan.GetCRPluginList(ScriptHost.PluginsDir)["CodeGenerators"].Values;
            var fileExist = all.First(p => p.PluginName == "FileExist").GetType();
            // The allow list maps a module name to the GUID of its type; a match keeps that module
            // alone.
            var allowed = PluginsMan.GetCRPluginList(ScriptHost.PluginsDir, new Dictionary<string, string> { { "FileExist", fileExist.GUID.ToString() } });
            Assert.Equal(new[] { "FileExist" }, allowed.Values.SelectMany(g => g.Values).Select(p => p.PluginName));
            // A GUID that does not match leaves no group at all, so the result is empty rather
            // than a list of empty groups.
            Assert.Empty(PluginsMan.GetCRPluginList(ScriptHost.PluginsDir, new Dictionary<string, string> { { "FileExist", Guid.NewGuid().ToString() } }));
            Assert.True(all.Count() > 20);
        }

        [Fact]
        public void PluginsManSkipsADllThatIsNotAnAssembly()
        {
            // A fresh temp directory with an empty CR1PluginsLibraryDir inside it. native.dll gets
            // four bytes that do not form an assembly, and z.dll is a copy of the real module
            // assembly.
            string dir = Path.Combine(Path.GetTempPath(), "crnative-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "CR1PluginsLibraryDir"));
            File.WriteAllBytes(Path.Combine(dir, "native.dll"), new byte[] { 0x4d, 0x5a, 0, 0 });
            File.Copy(Path.Combine(ScriptHost.PluginsDir, "CR1PluginsLibraryDir", "007_CRPlugin.dll"), Path.Combine(dir, "z.dll"));
            // Both files lie in the directory itself, not in CR1PluginsLibraryDir, and FileExist
            // is still found. So the scan reads z.dll there and passes over native.dll instead of
            // failing.
            Assert.Contains(PluginsMan.GetCRPluginList(dir).Values.SelectMany(g => g.Values), p => p.PluginName == "FileExist");
        }

        /// <summary>
        /// A minimal module whose Process calls SecondOutput and reports success.
        /// </summary>
        private class TwoOutputs : CRPlugin
        {
            public override string ExpressionReg => "";
            public override string GetHelp => "";
            public override string PluginName => "TwoOutputs";
            public override string Intro => "";
            public override bool Check() => true;
            public override string ShowConfigDialog(string[] InputElement, string m_CommandLine) => null;
            public override void StopChild() { }
            protected override bool Process() { SecondOutput(); return true; }
        }

        [Fact]
        public void SecondOutputGoesToOutput2()
        {
            var plugin = new TwoOutputs { Variables = new CRVariable() };
            string reached = "";
            plugin.Output += v => reached += "1";
            plugin.Output2 += v => reached += "2";
            Assert.True(plugin.Run());
            // Only the Output2 handler fired, so SecondOutput does not raise Output.
            Assert.Equal("2", reached);
        }
    }
}
