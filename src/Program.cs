/*
 * Program entry point: enables visual styles and runs MainLoader as the main window on an STA
 * thread.
 */
using System;
using System.Windows.Forms;

namespace ZeroClientApp
{
    internal static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Run the MainLoader form
            Application.Run(new MainLoader());
        }
    }
}
