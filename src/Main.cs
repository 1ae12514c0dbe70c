/*
 * Keeps a small form in the system tray that repeatedly shrinks the memory working set of its own
 * process and of every process named "chrome". When the form first runs, tmrVisible hides it and
 * hands off to tmrReduce, which repeats the trim every 10 ms. The tray menu's exit item removes
 * the icon and disposes the form.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Chromem
{
    public class frmMain : Form
    {
        public frmMain()
        {
            InitializeComponent();
        }

        [DllImport("kernel32.dll")]
        static extern bool SetProcessWorkingSetSize(IntPtr procHandle, IntPtr min, IntPtr max);  

        private void tmrReduce_Tick(object sender, EventArgs e)
        {
            try
            {
                // Passing -1 for both the minimum and maximum asks Windows to remove as many pages
                // as possible from the working set.
                SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, new IntPtr(-1), new IntPtr(-1));

                Process[] processes = Process.GetProcessesByName("chrome");
                // An exception here, such as access being denied to a handle, jumps to the empty
                // catch. The remaining processes are skipped until the next tick.
                for (int i = 0; i < processes.Length; i++)
                {
                    SetProcessWorkingSetSize(processes[i].Handle, new IntPtr(-1), new IntPtr(-1));
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 필요한 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Timer tmrReduce;
        private System.Windows.Forms.NotifyIcon tray;
        private System.Windows.Forms.Label lblLabel;
        private Timer tmrVisible;
        private ContextMenuStrip cmsMnu;
        private ToolStripMenuItem closeMnuitem;
        private ToolStripMenuItem blogMnuitem;

        /// <summary>
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다.
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마세요.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.tmrReduce = new System.Windows.Forms.Timer(this.components);
            this.tray = new System.Windows.Forms.NotifyIcon(this.components);
            this.lblLabel = new System.Windows.Forms.Label();
            this.tmrVisible = new System.Windows.Forms.Timer(this.components);
            this.cmsMnu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.closeMnuitem = new System.Windows.Forms.ToolStripMenuItem();
            this.blogMnuitem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmsMnu.SuspendLayout();
            this.SuspendLayout();
            // 
            // tmrReduce
            // 
            this.tmrReduce.Interval = 10;
            this.tmrReduce.Tick += new System.EventHandler(this.tmrReduce_Tick);
            // 
            // tray
            // 
            this.tray.ContextMenuStrip = this.cmsMnu;
            this.tray.Icon = ((System.Drawing.Icon)(resources.GetObject("tray.Icon")));
            this.tray.Text = "Chromem";
            this.tray.Visible = true;
            // 
            // lblLabel
            // 
            this.lblLabel.AutoSize = true;
            this.lblLabel.Location = new System.Drawing.Point(12, 9);
            this.lblLabel.Name = "lblLabel";
            this.lblLabel.Size = new System.Drawing.Size(125, 12);
            this.lblLabel.TabIndex = 0;
            this.lblLabel.Text = "Chromem is running!";
            // 
            // tmrVisible
            // 
            this.tmrVisible.Enabled = true;
            this.tmrVisible.Interval = 10;
            this.tmrVisible.Tick += new System.EventHandler(this.tmrVisible_Tick);
            // 
            // cmsMnu
            // 
            this.cmsMnu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.blogMnuitem,
            this.closeMnuitem});
            this.cmsMnu.Name = "cmsMnu";
            this.cmsMnu.Size = new System.Drawing.Size(175, 70);
            // 
            // closeMnuitem
            // 
            this.closeMnuitem.Name = "closeMnuitem";
            this.closeMnuitem.Size = new System.Drawing.Size(174, 22);
            this.closeMnuitem.Text = "종료(&X)";
            this.closeMnuitem.Click += new System.EventHandler(this.closeMnuitem_Click);
            // 
            // blogMnuitem
            // 
            this.blogMnuitem.Name = "blogMnuitem";
            this.blogMnuitem.Size = new System.Drawing.Size(174, 22);
            this.blogMnuitem.Text = "Made by : MelreTix";
            this.blogMnuitem.Click += new System.EventHandler(this.blogMnuitem_Click);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(154, 27);
            this.Controls.Add(this.lblLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMain";
            this.Text = "Chromem";
            this.cmsMnu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void tmrVisible_Tick(object sender, EventArgs e)
        {
            // Hiding is repeated until Visible actually reads false.
            do
            {
                this.Visible = false;
            }
            while (this.Visible);

            tmrReduce.Start();
            // Disposing the timer stops it, so this hand-off runs only once.
            tmrVisible.Dispose();
        }

        private void closeMnuitem_Click(object sender, EventArgs e)
        {
            // Disposing the tray icon first takes it out of the notification area before the form
            // goes.
            tray.Dispose();
            this.Dispose();
        }

        private void blogMnuitem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("http://author-blog.example");
        }
    }
}
