using System;
using System.Windows.Forms;

namespace SPBSecConsole
{
    static class Program
    {
        /// <summary>
        /// Ponto de entrada: abre a janela principal, que pede o login ao HSM.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmMain());
        }
    }
}
