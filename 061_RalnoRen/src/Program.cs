/*
 * Starts the Windows Forms application. It exits if another instance is running, and, when
 * ApplicationStartup allows launch, runs Form1 with the command-line arguments.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Resources;
using Galrotro.Diagnostics;
using RegistryAccess;
using RalnoRen.Properties;
using Galrotro.Api;
using Galrotro.Data;

namespace RalnoRen
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            if (ApplicationStartup.OtherInstancesRunning())
                return;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if (ApplicationStartup.OkToLaunch())
            {
                // Environment.GetCommandLineArgs includes the executable path as the first
                // element.
                string[] args = Environment.GetCommandLineArgs();
                Application.Run(new Form1(args));
            }
        }
    }
}
