/*
 * Starts the hidden registration form, passing it an executable path and a process id taken from
 * the command line, or nulls for both when the program is started with no arguments.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace SolvaLin
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main( string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (args.Length > 0)
            {
                string temp = "";
                for (int i = 0; i < args.Length; i++)
                {
                    // Joining with spaces rebuilds an argument split at spaces, so "C:\My" and
                    // "App.exe&1234" become "C:\My App.exe&1234 ", which the "&" split turns into
                    // the path and "1234 ".
                    temp = temp + args[i] + " ";
                }
                string[] strF = Regex.Split(temp, "&", RegexOptions.IgnoreCase);
                Application.Run(new wfSetRegister(strF[0], strF[1]));
            }
            else
            {
                Application.Run(new wfSetRegister(null,null));//传入null是为了应对系统注册表初始化！！！重要   
            }
         
            

        }
    }
}
