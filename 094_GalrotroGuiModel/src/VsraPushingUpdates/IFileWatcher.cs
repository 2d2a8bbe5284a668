/*
 * Contract for watching a file path and hearing of changes.
 */
using System;

namespace Galrotro.Gui.Model.VsraPushingUpdates
{
	public interface IFileWatcher
	{
		event Action<string> FileChanged;
		void DoWatchFile(string path);
	}
}
