/*
 * Starts the platform's configured browser on a URL taken from the first command-line argument,
 * falling back to a fixed address, and traces each step; once the tracer is disposed it closes the
 * loggers opened for this run.
 */
using System;
using System.Diagnostics;
using System.Security.Principal;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Microsoft.Win32;

namespace Galrotro.FenreTix
{
    class Program
    {
        private static Logger logger;
        [STAThread]
        static void Main(string[] args)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    String Option = string.Empty;
                    logger = LoggerProvider.GetKnownLogger(KnownLoggerType.FenreTix);

                    // Unlike args, this array holds the executable path at index 0, so the first
                    // user argument is cmds[1] and a length above 1 means one was given.
                    string[] cmds = Environment.GetCommandLineArgs();
                    if (cmds.Length > 1)
                    {
                        tracer.WriteTraceLine(cmds[0] + Environment.NewLine + cmds[1]);
                        Option = cmds[1];
                    }
                    else
                        Option = "http://hotspot-router.example";


                    string BrowseLocation = EnvironmentData.GetInstance().OperatingSystem.BrowserLocation;

                    tracer.WriteTraceLine(BrowseLocation);
                    var p = new Process();
                    p.StartInfo.FileName = BrowseLocation;
                    p.StartInfo.Arguments = Option;
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                    p.StartInfo.ErrorDialog = false;
                    p.Start();
                    // Disposing only releases this process handle; the started browser keeps
                    // running.
                    p.Dispose();
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
            // Runs after the tracer is disposed and whether or not the launch threw, so both paths
            // reach logger cleanup.
            try
            {
                // logger is null if GetKnownLogger threw or returned null, and then the loggers are
                // left open.
                if (logger != null)
                {
                    LoggerProvider.MarkDefaultLogFileForRemoving(false);
                    LoggerProvider.CloseAllLoggers();
                }
            }
            catch { }
        }
    }
}
