/*
 * Turns each string into a Line, or into a CommandLine that carries its leading digits, and passes
 * the list to OutLines, which must be set. Null or empty input yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Galrotro.Plugin.CallCommand
{
	internal sealed class CreateLinesFromStrings
	{
		private readonly Regex regex;

		public Action<List<Line>> OutLines;

		public CreateLinesFromStrings()
		{
			this.regex = new Regex("^\\d+");
		}

		public void ProcessLines(List<string> lines)
		{
			List<Line> result = new List<Line>();
			if ((lines == null) || (lines.Count == 0))
			{
				OutLines(result);
				return;
			}

			foreach (string line in lines)
			{
				// The pattern is anchored at the start, so "12 Data" gives command "12", while
				// "Data 12" stays a plain Line.
				Match match = this.regex.Match(line);
				if (match.Success)
				{
					string id = match.Groups[0].Captures[0].Value;
					result.Add(new CommandLine(line, id.Trim()));
				}
				else
				{
					result.Add(new Line(line));
				}
			}

			OutLines(result);			
		}
	}
}
