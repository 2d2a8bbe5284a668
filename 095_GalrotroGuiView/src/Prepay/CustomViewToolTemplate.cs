/*
 * Describes one tool to be built for a program: its target view and group, a key, and a command
 * that runs the program. Caption, tooltip, image and the UsesUssd flag are read from the program
 * on every access rather than stored here, so they reflect the program's current values.
 */
using System;
using System.Drawing;

using Galrotro.Core.Contracts;
using Galrotro.View.Commands;

namespace Galrotro.Gui.View.Prepay
{
    internal sealed class CustomViewToolTemplate
    {
        internal IProgram Program
        {
            get;
            private set;
        }

        internal DestinationGroupType DestinationGroup
        {
            get;
            private set;
        }

        internal DestinationViewType DestinationView
        {
            get;
            private set;
        }
        
        internal string Key
        {
            get;
            private set;
        }

        internal string Caption
        {
            get
            {
                return Program.Name;
            }
        }

        internal string TooltipTitle
        {
            get
            {
                return Program.TooltipTitle;
            }
        }

		internal string Tooltip
        {
            get
            {
                return Program.Tooltip;
            }
        }

		internal Image Image
        {
            get
            {
                return Program.Image;
            }
        }

        internal ExecuteProgramCommand Command
        {
            get;
            private set;
        }

        internal bool UsesUssd
        {
            get { return Program.UsesUssd; }
        }

        internal CustomViewToolTemplate(IProgram program, string key, Action<IProgram> executor, DestinationViewType destinationView, DestinationGroupType destinationGroup)
        {
            Key = key;
            Program = program;
            Command = new ExecuteProgramCommand(Program);
            // Executing the command raises ExecuteProgram, and this handler forwards it to the
            // executor passed in, so running the tool calls the caller's executor with the program
            // the command reports.
            Command.ExecuteProgram += (myProgram) => executor(myProgram);

            DestinationView = destinationView;
            DestinationGroup = destinationGroup;
        }
    }
}
