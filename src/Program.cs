/*
 * Entry point that enables visual styles and default text rendering, then runs MainForm on a
 * single-threaded apartment thread until it closes.
 */
using System;
using System.Windows.Forms;

namespace MDSM22_Monitor
{
    static class Program
    {
        /// <summary>
        /// נקודת הכניסה הראשית של התוכנה
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
