using System;
using System.Windows.Forms;

namespace FileManager
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Blocks until the main form closes; the STA attribute is required for Windows Forms.
            Application.Run(new MainForm());
        }
    }
}
