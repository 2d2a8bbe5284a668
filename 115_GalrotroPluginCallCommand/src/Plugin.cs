using System;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.LogEngine;
using Galrotro.Platform;
using QUALALIA.InstanceProvider.Impl;

namespace Galrotro.Plugin.CallCommand
{
    /// <summary>
    /// Plugin entry point "CallCommand". Execute opens the data-bundle USSD dialog; a button click hands
    /// over the USSD command that the dialog sends first (the program's parameter).
    /// </summary>
    public class Plugin : IL0Plugin
    {
        public string Name
        {
            get { return "CallCommand"; }
        }

        public string Parameter { get; set; }

        public void Initialize()
        {
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Failures are not rethrown: the exception object is returned, every other path returns null.
        /// </summary>
        public object Execute(object param)
        {
            using (Tracer tracer = new Tracer(param))
            {
                try
                {
                    tracer.WriteTraceLine("*CallCmd* Parameter={0} Param={1}", Parameter, param);

                    using (FormUssdDialog dlg = new FormUssdDialog(param as string))
                        dlg.ShowDialog();
                    return null;
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                    return ex;
                }
            }
        }

        /// <summary>
        /// Runs a command object of the GUI, named as in the objects configuration.
        /// </summary>
        internal static void ExecuteCommand(string command)
        {
            using (Tracer tracer = new Tracer(command))
            {
                if (ObjectFactory.ContainsObject(command))
                    ObjectFactory.GetObject<ICommand>(command).Execute();
                else
                    tracer.WriteErrorLine("*CallCmd* Command {0} not found!", command);
            }
        }

        /// <summary>
        /// A program can be started when it is not switched off and its executable (or its alternative) exists.
        /// </summary>
        internal static bool IsStartable(Tracer tracer, QualaliaProgram program)
        {
            bool startable = program.Mode != L0StartModus.None && program.PathExist();
            tracer.WriteTraceLine("*CallCmd* {0} Mode={1} Startable={2}", program.Name, program.Mode, startable);
            return startable;
        }

        /// <summary>
        /// Logs which kinds of line break the message holds, then a hex dump of every character.
        /// </summary>
        internal static void LogSeperator(Tracer tracer, string id, string message)
        {
            try
            {
                tracer.WriteTraceLine("{0} linebreaks={1} carriagereturns={2} carriagereturnsLinebreaks={3} newLines={4}", id,
                    message.Contains("\n"), message.Contains("\r"), message.Contains("\r\n"), message.Contains(Environment.NewLine));
                string dumpLine = string.Empty;
                foreach (char c in message)
                    dumpLine += Convert.ToInt32(c).ToString("X");
                tracer.WriteTraceLine(dumpLine);
            }
            catch (Exception ex)
            {
                tracer.WriteErrorLine("{0} LogSeperator: {1}", id, ex);
            }
        }
    }
}
