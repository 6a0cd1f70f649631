using System;
using System.Windows.Forms;

namespace QuaviNor
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] Args)
        {
            // These must run before Start creates its first window, or the rendering call throws.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Run the application.
            new Start(Args);
        }
    }
}
