using System;
using System.Windows.Forms;

namespace SOSRemote_Client
{
    internal static class Program
    {
        /// <summary>
        /// Mostra a aparição e, quando ela fecha, a janela principal.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormIntro());
            Application.Run(new Form1());
        }
    }
}
