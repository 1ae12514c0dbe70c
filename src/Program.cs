/*
 * Runs frmMain in a Windows Forms message loop on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace Chromem
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new frmMain());
        }
    }
}
