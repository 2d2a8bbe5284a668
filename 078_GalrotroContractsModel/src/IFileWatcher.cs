/*
 * Watches a file path and raises FileChanged with a path string.
 */
using System;

namespace Galrotro.Contracts.Model
{
  public interface IFileWatcher
  {
    event Action<string> FileChanged;
    void DoWatchFile( string path );
  }
}
