/*
 * Creates a TextReader from a string, delivered through ReaderCreated, not returned.
 */
using System;
using System.IO;

namespace Galrotro.Gui.Model.VsraPushingUpdates
{
	public interface ITextReaderFactory
	{
		event Action<TextReader> ReaderCreated;
		void DoCreateReader(string s);
	}
}
