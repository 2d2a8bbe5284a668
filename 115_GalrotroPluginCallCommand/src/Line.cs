/*
 * Holds one displayed text line; CommandLine adds the leading digits that are sent as a command
 * when the line is clicked.
 */
using System.Windows.Forms;

namespace Galrotro.Plugin.CallCommand
{
	internal class Line
	{
		public string Text { get; set; }

		public Line(string text)
		{
			this.Text = text;
		}
	}

	internal sealed class CommandLine : Line
	{
		public string Command { get; private set; }

		public CommandLine(string line, string id) : base(line)
		{
			this.Command = id;
		}
	}
}
