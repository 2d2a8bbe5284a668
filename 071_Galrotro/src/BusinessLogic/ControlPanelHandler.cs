/*
 * Launches system tools from the Windows system directory: rundll32.exe with a caller-given
 * argument string (or a fixed string for the network properties panel), or control.exe with a
 * caller-given argument string. Each launch first asks the message distributor whether the
 * executable exists, starts it only on a true answer, and logs any exception instead of rethrowing
 * it.
 */
using System;
using System.Diagnostics;
using System.IO;
using Galrotro.Core.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.BusinessLogic
{
    internal class ControlPanelHandler : IControlPanelHandler
    {
        private const string Rundll32Exe = "rundll32.exe";
        private const string ControlExe = "control.exe";
        private const string NetworkProperties = "SHELL32.DLL,Control_RunDLL NCPA.CPL,@0,2";

        private readonly IMessageDistributor messageDistributor;
        /// <summary>
        /// Captured once at construction; every command path is this directory combined with one of
        /// the two executable names above.
        /// </summary>
        private readonly string systemDirectory;

        internal ControlPanelHandler(IMessageDistributor messageDistributor)
        {
            this.messageDistributor = messageDistributor;
            this.systemDirectory = Environment.SystemDirectory;
        }

        public void StartControlPanel(string s)
        {
            string command = Path.Combine(systemDirectory, ControlPanelHandler.Rundll32Exe);

            using (Tracer tracer = new Tracer())
            {
                try
                {
                    // The existence question is built as a task and then distributed, and its
                    // answer is read right after the distribute call returns. If the answer is
                    // false, nothing is started and nothing is logged.
                    IFileExistTask fileExistTask = this.messageDistributor.CreateFileExistTask(command);
                    messageDistributor.DistributeFileExistQuestion(fileExistTask);
                    if (fileExistTask.Answer.Result)
                    {
                        StartProcess(command, s);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the existence query or the launch ends up here, so
                    // callers never see a failure; the log line carries the command, the argument
                    // string and the exception.
                    tracer.WriteErrorLine(string.Format("{0} Param={1}{2}{3}", command, s, Environment.NewLine, ex));
                }
            }
        }

        public void OpenNetworkPropertiesControlPanel()
        {
            StartControlPanel(ControlPanelHandler.NetworkProperties);
        }

        public void StartControlExe(string s)
        {
            string command = Path.Combine(systemDirectory, ControlPanelHandler.ControlExe);

            using (Tracer tracer = new Tracer())
            {
                try
                {
                    IFileExistTask fileExistTask = this.messageDistributor.CreateFileExistTask(command);
                    messageDistributor.DistributeFileExistQuestion(fileExistTask);
                    if (fileExistTask.Answer.Result)
                    {
                        StartProcess(command, s);
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(string.Format("command {0} Param={1}{2}{3}", command, s, Environment.NewLine, ex));
                }
            }
        }

        private void StartProcess(string command, string s)
        {
            Process wkProcess = new Process();
            wkProcess.StartInfo.FileName = command;
            wkProcess.StartInfo.Arguments = s;
            // Start returns once the process is launched; the handler neither waits for it nor
            // reads its exit code.
            wkProcess.Start();
        }
    }
}
