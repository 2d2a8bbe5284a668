/*
 * Turns each program into a menu item showing its name, image and tooltip, whose click asks the
 * connection-required check model to start that program.
 */
using System;
using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.View.StandardView
{
	/// <summary>
	/// Converts programs into ToolStripMenuItems.
	/// </summary>
	internal class ProgramToToolStripMenuItemConverter
	{
		public ProgramToToolStripMenuItemConverter(IQualaliaProgramsHandler qualaliaProgramsHandler, IConnectionRequiredCheckModel  connectionRequiredCheck)
		{
			this.connectionRequiredCheck = connectionRequiredCheck;
		}

		private IConnectionRequiredCheckModel connectionRequiredCheck;

		public ToolStripMenuItem Convert(IProgram program)
		{
			// The handler captures this call's program, so every item built by the converter
			// starts its own program rather than a shared one.
			EventHandler handler = (sender, e) =>
			{
			    connectionRequiredCheck.StartProgram(program);
			};

			var toolStripMenuItem = new ToolStripMenuItem(program.Name, program.Image, handler)
			                        	{
			                        		ToolTipText = program.Tooltip
			                        	};
			return toolStripMenuItem;
		}
	}
}
