/*
 * Tests drive frmMain in two ways: in-process through Application.Run, or as a separate mono
 * process for the trimming check. The in-process tests reach private fields by name through
 * reflection, so renaming tmrReduce, closeMnuitem, blogMnuitem or tray in frmMain breaks them.
 * RunProgram clicks the exit item in its finally, so the message loop ends even when the callback
 * throws.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Chromem.Tests
{
    // Every test of frmMain stays in this class, so that they run one after another.
    public class FrmMainTests
    {
        // Runs the real frmMain as Program.Main does, calls whileRunning once it has started,
        // then ends it with the exit item.
        static frmMain RunProgram(Action<frmMain> whileRunning)
        {
            var form = new frmMain();
            // Tick fires on the UI thread only once Application.Run is pumping messages, so
            // whileRunning sees the form after it has started.
            var started = new System.Windows.Forms.Timer { Interval = 500 };
            // Captured here rather than thrown from Tick, where it would surface inside the
            // message loop; rethrown once Run has returned.
            Exception failure = null;
            started.Tick += (sender, e) =>
            {
                // Stopped first so that a slow callback cannot get a second tick and a second exit
                // click.
                started.Stop();
                try { whileRunning(form); }
                catch (Exception ex) { failure = ex; }
                finally { Click(form, "closeMnuitem"); }
            };
            started.Start();
            Application.Run(form);
            started.Dispose();
            if (failure != null) throw failure;
            return form;
        }

        static object Field(frmMain form, string name)
        {
            // A wrong field name makes GetField return null, so GetValue fails with
            // NullReferenceException.
            return typeof(frmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        static void Click(frmMain form, string item)
        {
            ((ToolStripMenuItem)Field(form, item)).PerformClick();
        }

        static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        [Fact]
        public void StartHidesTheFormAndStartsTrimming()
        {
            // Start opposite to the expected values, so the asserts also fail if the callback
            // never ran.
            bool visible = true, trimming = false;
            RunProgram(form =>
            {
                visible = form.Visible;
                trimming = ((System.Windows.Forms.Timer)Field(form, "tmrReduce")).Enabled;
            });
            Assert.False(visible);
            Assert.True(trimming);
        }

        [Fact]
        public void EachTickTrimsChromemAndEveryChromeProcess()
        {
            string chrome = Path.Combine(NewFolder(), "chrome");
            // A copy of sleep named chrome is found by GetProcessesByName("chrome"); the "60"
            // argument keeps each copy alive for 60 seconds.
            File.Copy("/bin/sleep", chrome);
            Process[] chromes = { Process.Start(chrome, "60"), Process.Start(chrome, "60") };
            // Counts every chrome process, including ones that were already running, plus one for
            // Chromem itself: with only the two copies running, the expected count is 3.
            int expected = Process.GetProcessesByName("chrome").Length + 1;

            // xunit runs a shadow copy of Chromem.exe, without its .config: start the one in the output folder.
            string built = AppDomain.CurrentDomain.BaseDirectory;
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(built, "Chromem.exe") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["LD_PRELOAD"] = Path.GetFullPath(Path.Combine(built, "../../../../stubs/libkernel32.so"));
            var calls = new ConcurrentQueue<string>();
            Process chromem = Process.Start(start);
            // Lines arrive on a worker thread, hence the ConcurrentQueue.
            chromem.ErrorDataReceived += (sender, e) =>
            {
                if (e.Data != null && e.Data.StartsWith("SetProcessWorkingSetSize(")) calls.Enqueue(e.Data);
            };
            chromem.BeginErrorReadLine();
            // The text before the first comma identifies the target, so repeated ticks on one
            // process count once.
            Func<int> handles = () => calls.Select(call => call.Split(',')[0]).Distinct().Count();
            // Polls every 100 ms for up to 20 seconds and stops early once every expected target
            // has been seen.
            for (int waited = 0; waited < 20000 && handles() < expected; waited += 100) Thread.Sleep(100);
            // Everything is killed before the asserts run, so a failing assert leaves no processes
            // behind.
            foreach (Process process in chromes.Append(chromem)) process.Kill();

            Assert.Equal(expected, handles());
            Assert.All(calls, call => Assert.EndsWith(", -1, -1)", call));
        }

        [Fact]
        public void BlogItemOpensTheAuthorsBlog()
        {
            // Mono 6.8 runs the URL as a program path from the working folder: a stand-in browser stands there.
            string folder = NewFolder();
            string opened = Path.Combine(folder, "opened");
            string browser = Path.Combine(folder, "http:", "author-blog.example");
            Directory.CreateDirectory(Path.GetDirectoryName(browser));
            // A shell script that creates the marker file when it is run.
            File.WriteAllText(browser, "#!/bin/sh\ntouch \"" + opened + "\"\n");
            Process.Start("chmod", "+x \"" + browser + "\"").WaitForExit();

            string previous = Environment.CurrentDirectory;
            // Switched only for this run and restored in finally, so later tests keep their
            // working folder.
            Environment.CurrentDirectory = folder;
            try { RunProgram(form => Click(form, "blogMnuitem")); }
            finally { Environment.CurrentDirectory = previous; }
            // The script runs as its own process and may finish after the form has closed, so the
            // test waits up to 10 seconds.
            for (int waited = 0; waited < 10000 && !File.Exists(opened); waited += 100) Thread.Sleep(100);

            Assert.True(File.Exists(opened));
        }

        [Fact]
        public void ExitItemEndsTheProgram()
        {
            // Mono's container does not hold the tray icon: left undisposed, its finalizer kills the process.
            bool trayDisposed = false;
            // The handler is attached inside the callback, so it observes the disposal caused by
            // the exit click.
            frmMain ended = RunProgram(form => ((NotifyIcon)Field(form, "tray")).Disposed += (sender, e) => trayDisposed = true);
            Assert.True(ended.IsDisposed);
            Assert.True(trayDisposed);
        }
    }
}
