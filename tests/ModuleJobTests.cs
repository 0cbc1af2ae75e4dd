/*
 * Runs modules as short CR scripts through ScriptHost and checks the variables they leave: dates
 * (D), files and processes (F) and windows (W). Files go to one temp directory per test run,
 * created on demand by P. The window test drives a real WinForms form on its own STA thread, and
 * the script reaches its controls by handle.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SolsaRen;
using Xunit;

namespace Tests
{
    public class ModuleJobTests
    {
        /// <summary>
        /// Any output fails the test unless it contains ALSA; the output itself becomes the
        /// assertion message.
        /// </summary>
        private static CRVariable Run(string script, CRVariable variables = null)
        {
            string output;
            var vars = ScriptHost.Run(script, out output, variables);
            Assert.True(output.Trim().Length == 0 || output.Contains("ALSA"), output);
            return vars;
        }

        /// <summary>
        /// Static, so all tests in a run share one directory whose name contains a new GUID.
        /// </summary>
        private static readonly string Dir = Path.Combine(Path.GetTempPath(), "crjobs-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Creates the directory on every call, so no test depends on another having run first.
        /// </summary>
        private static string P(string name) { Directory.CreateDirectory(Dir); return Path.Combine(Dir, name); }

        [Fact]
        public void D1_GetDateTime()
        {
            // The hour is read both before and after the run, so a run that crosses an hour
            // boundary still matches one of the two.
            int before = DateTime.Now.Hour;
            string t = (string)Run("GetDateTime(out t);")["t"];
            Assert.Matches(@"^\d{4}年\d\d月\d\d日\d\d点\d\d分\d\d秒$", t);
            // Characters 11 and 12 are the hour: the four year digits, 年, the two month digits, 月,
            // the two day digits and 日 fill positions 0 to 10.
            Assert.Contains(int.Parse(t.Substring(11, 2)), new[] { before, DateTime.Now.Hour });
        }

        [Fact]
        public void D2_D3_StampRoundTrip()
        {
            var v = Run("DateTimeToStamp(\"2024-01-02 03:04:05\", out s);\nStampToDateTime(s, out d);");
            // The stamp is the Unix seconds of the time read as local time, and StampToDateTime
            // turns it back into the same local wall time.
            Assert.Equal(new DateTimeOffset(new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Local)).ToUnixTimeSeconds(), Convert.ToInt64(v["s"]));
            Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), DateTime.Parse((string)v["d"]));
        }

        /// <summary>
        /// Adding one month to January 31 in a leap year clamps to February 29 and keeps the time
        /// of day.
        /// </summary>
        [Fact]
        public void D4_DateAdd() => Assert.Equal(new DateTime(2024, 2, 29, 10, 0, 0), DateTime.Parse((string)Run("DateAdd(\"2024-01-31 10:00:00\", \"month\", 1, out d);")["d"]));

        /// <summary>
        /// The minute part of 07:08:09 comes back as the int 8.
        /// </summary>
        [Fact]
        public void D5_DatePart() => Assert.Equal(8, Run("DatePart(\"2024-05-06 07:08:09\", \"minute\", out m);")["m"]);

        [Fact]
        public void D6_DateTime()
        {
            // The first call reformats a parsed date with a pattern. The second call parses with
            // the pattern and the ru-RU culture it is given, reformats the result and sets ok to
            // true.
            var v = Run("DateTime(\"yyyy/MM/dd\", \"2024-05-06\", out a);\nDateTime(\"yyyy-MM-dd HH:mm\", \"06.05.2024 07:08\", \"dd.MM.yyyy HH:mm\", \"ru-RU\", out b, out ok);");
            Assert.Equal("2024/05/06", v["a"]);
            Assert.Equal("2024-05-06 07:08", v["b"]);
            Assert.Equal(true, v["ok"]);
        }

        [Fact]
        public void D7_DateDiff()
        {
            // The first date is the later one. Year mode gives text: 2022-01-01 to 2024-03-01 is
            // 2年2月0日. Hour mode gives the long 48: February 28 to March 1 in leap-year 2024 is two
            // days.
            var v = Run("DateDiff(\"2024-03-01\", \"2022-01-01\", \"year\", out y);\nDateDiff(\"2024-03-01\", \"2024-02-28\", \"hour\", out h);");
            Assert.Equal("2年2月0日", v["y"]);
            Assert.Equal(48L, v["h"]);
        }

        [Fact]
        public void F1_to_F6_FilesAndDirectories()
        {
            File.WriteAllText(P("a.txt"), "x");
            // Each step depends on the one before: the file is moved into a directory just
            // created, and moved, deleted and left show it arriving, being removed and being gone.
            // CreateDirectory builds the nested 新/子 in one call, and GetFileExt keeps only the
            // last extension, so c.tar.gz gives .gz.
            var v = Run($"FileExist(\"{P("a.txt")}\", out f1);\nFileExist(\"{P("no.txt")}\", out f0);\nCreateDirectory(\"{P("新/子")}\");\n" +
                $"DirecotryExist(\"{P("新/子")}\", out d1);\nMoveFile(\"{P("a.txt")}\", \"{P("新/b.log")}\");\nFileExist(\"{P("新/b.log")}\", out moved);\n" +
                $"DeleteFile(\"{P("新/b.log")}\", out deleted);\nFileExist(\"{P("新/b.log")}\", out left);\nGetFileExt(\"{P("c.tar.gz")}\", out ext);");
            Assert.Equal(new object[] { true, false, true, true, true, false, ".gz" }, new[] { v["f1"], v["f0"], v["d1"], v["moved"], v["deleted"], v["left"], v["ext"] });
        }

        [Fact]
        public void F7_OpenTxtFile()
        {
            // Three sources: UTF-8 with a byte-order mark, GB2312 without one, and a file with the
            // upper-case .CR extension. OpenTxtFile reads each back as the same text that was
            // written.
            File.WriteAllText(P("u.txt"), "你好", new UTF8Encoding(true));
            File.WriteAllBytes(P("g.txt"), Encoding.GetEncoding("gb2312").GetBytes("中文"));
            File.WriteAllText(P("s.CR"), "GetDateTime(out t);");
            var v = Run($"OpenTxtFile(\"{P("u.txt")}\", out u);\nOpenTxtFile(\"{P("g.txt")}\", out g);\nOpenTxtFile(\"{P("s.CR")}\", out s);");
            Assert.Equal(new object[] { "你好", "中文", "GetDateTime(out t);" }, new[] { v["u"], v["g"], v["s"] });
        }

        [Fact]
        public void F8_WriteBinaryContent()
        {
            var stream = new MemoryStream(new byte[] { 1, 2, 3 });
            // The position is left at the end, yet each write produces the full 1, 2, 3, so the
            // module writes the stream from its start. The second call, with true, appends.
            stream.Position = 3;
            Run($"WriteBinaryContent(\"{P("b.bin")}\", obj s);\nWriteBinaryContent(\"{P("b.bin")}\", true, obj s);", new CRVariable { { "s", stream } });
            Assert.Equal(new byte[] { 1, 2, 3, 1, 2, 3 }, File.ReadAllBytes(P("b.bin")));
        }

        [Fact]
        public void F9_PlaySound()
        {
            var wav = new MemoryStream();
            var w = new BinaryWriter(wav);
            // Builds a PCM WAV in memory: a RIFF size of 36 + 800, a 16-byte fmt chunk for mono,
            // 8-bit, 8000 Hz, and a data chunk of 800 zero bytes.
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + 800); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(800); w.Write(new byte[800]);
            File.WriteAllBytes(P("s.wav"), wav.ToArray());
            // Only checks that the chain goes on past PlaySound, which shows in after being set.
            Assert.True(Run($"PlaySound(\"{P("s.wav")}\");\nGetFileExt(\"x.y\", out after);").ContainsKey("after"));
        }

        [Fact]
        public void F10_Command()
        {
            // The expected values carry no trailing newline although echo prints one. ls on a
            // missing path fills the error output e, whose text names the path.
            var v = Run("Command(\"/bin/echo\", \"hello world\", 0, out o);\nCommand(\"/bin/ls\", \"/nonexistent\", 0, out o2, out e);\n" +
                "Command(\"/bin/echo\", \"no wait\", out o3);\nCommand(\"/bin/echo\", \"timed\", 5000, out o4);");
            Assert.Equal(new object[] { "hello world", "no wait", "timed" }, new[] { v["o"], v["o3"], v["o4"] });
            Assert.Contains("nonexistent", (string)v["e"]);
        }

        [Fact]
        public void W1_to_W6_Windows()
        {
            Form form = null;
            // ready is set from Shown, so the controls have handles before the script looks them
            // up.
            var ready = new ManualResetEventSlim();
            var ui = new Thread(() =>
            {
                form = new Form { Text = "测试窗口" };
                form.Controls.Add(new TextBox { Text = "文字内容" });
                form.Controls.Add(new Button { Text = "按钮", Enabled = false });
                var combo = new ComboBox();
                combo.Items.AddRange(new object[] { "一", "二", "三" });
                form.Controls.Add(combo);
                form.Shown += (s, e) => ready.Set();
                Application.Run(form);
            });
            // The form gets its own STA thread with a message loop, which the window calls work
            // through.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ready.Wait(20000));
            // Handles pass between commands as the variables f, t, b and c. The ComboBox search
            // passes t as the child to start after. Setting index 2 selects 三, which is then read
            // back as the combo's text. An unknown class gives 0 as a long, and CloseWindow closes
            // the form.
            var v = Run("FindWindowEx(0, \"Form\", \"测试窗口\", out f);\nFindWindowEx(f, \"TextBox\", out t);\nFindWindowEx(f, \"Button\", \"按钮\", 0, out b);\n" +
                "FindWindowEx(f, \"ComboBox\", \"\", t, out c);\nGetWindowText(t, out text);\nIsWindowDisabled(b, out bOff);\nIsWindowDisabled(t, out tOff);\n" +
                "ComboBoxGetCount(c, out n);\nComboBoxSetCurSel(c, 2);\nGetWindowText(c, out sel);\nFindWindowEx(f, \"Label\", out none);\nCloseWindow(f);");
            Assert.Equal(new object[] { "文字内容", true, false, 3, "三", 0L }, new[] { v["text"], v["bOff"], v["tOff"], v["n"], v["sel"], v["none"] });
            // Join succeeds only after the form has closed and Application.Run has returned.
            Assert.True(ui.Join(20000));
        }
    }
}
