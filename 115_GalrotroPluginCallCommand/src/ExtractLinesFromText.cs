using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Galrotro.Plugin.CallCommand
{
	internal sealed class ExtractLinesFromText
	{
		public Action<List<string>> OutLines;
		
		public void ProcessExtractLines(string text)
		{
			// Null or empty text still reports an empty list, so the dialog is cleared.
			if (string.IsNullOrEmpty(text))
			{				
				OutLines(new List<string>());
				return;
			}

			// Häufige Problem: Vor der Antwortzeichenfolge werden dem CSCA Falsche Leerzeichen zurückgeliefert. 
			// zbsp:( _______ Your PIN rejected, you are now blocked.
			// Die Zeichenfolge Beginnt dann mit \n\r_______LOTTO_____________Sie haben jetzt 2 Tipps....
			text = text.Trim();
			// Only Environment.NewLine splits here. Blank lines are dropped, so consecutive
			// separators yield no empty rows.
			string[] separator = new string[]{Environment.NewLine};
			string[] lines = text.Split(separator, StringSplitOptions.RemoveEmptyEntries);
			OutLines(new List<string>(lines));
		}
	}
}
