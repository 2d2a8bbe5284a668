/*
 * Contract for parsing a TextReader's text and publishing the resulting IVsraAlert sequence
 * through Parsed.
 */
using System;
using System.IO;

namespace Galrotro.Gui.Model.VsraPushingUpdates
{
	internal interface IVsraParser
	{
		event Action<System.Collections.Generic.IEnumerable<Galrotro.Gui.Interfaces.Common.IVsraAlert>> Parsed;
		void DoParse(TextReader reader);
	}
}
