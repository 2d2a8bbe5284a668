using System;
using System.IO;

namespace Galrotro.Contracts.Model
{
    public interface ITextReaderFactory
    {
        /// <summary>
        /// Also raised when no file was found, so handlers should expect empty content.
        /// </summary>
        event Action<TextReader> ReaderCreated; // text file content retrieved or no file found
        void DoCreateReader(string s);          // create reader based on file name or uri contained in s
    }
}
