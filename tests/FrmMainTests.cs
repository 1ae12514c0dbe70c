using System;
using System.Reflection;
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
            var started = new System.Windows.Forms.Timer { Interval = 500 };
            Exception failure = null;
            started.Tick += (sender, e) =>
            {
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
            return typeof(frmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        static void Click(frmMain form, string item)
        {
            ((ToolStripMenuItem)Field(form, item)).PerformClick();
        }

        [Fact]
        public void StartHidesTheFormAndStartsTrimming()
        {
            bool visible = true, trimming = false;
            RunProgram(form =>
            {
                visible = form.Visible;
                trimming = ((System.Windows.Forms.Timer)Field(form, "tmrReduce")).Enabled;
            });
            Assert.False(visible);
            Assert.True(trimming);
        }
    }
}
