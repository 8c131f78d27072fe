using System;
using System.Windows.Forms;

namespace CS_Loads_On_Drawings_DR006
{
    static class Program
    {
        /// <summary>
        /// start the program with its main form, the datasheet
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
