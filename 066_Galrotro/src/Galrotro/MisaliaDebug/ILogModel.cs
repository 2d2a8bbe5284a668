/*
 * Declares the log operations a viewer relies on. These are listing log files in a directory by
 * pattern, filtering a log stream against a tree of filter nodes and setting time bounds on a
 * node. It also covers uncompressing text or zip files and deleting temporary and viewer log
 * files.
 */
namespace Galrotro.MisaliaDebug
{
    using System;
    using System.Collections;
    using System.Windows.Forms;
    using System.IO;
    using System.Collections.Generic;

    /// <summary>Access and modification interface for a log file.</summary>
    public interface ILogModel
    {
        event EventHandler ShowTheWholeContent;

        void DeleteViewerLogFiles();

        List<string> SupplyLogFilesFromDefaultDirectory();

        List<string> SupplyLogFilesFromDefaultDirectory(string pattern, string logPath);

        ArrayList FilterLogFileByContent(Stream logStream, TreeView treeFilter);

        bool SetTimeStamp(Node node, string lowerTime, string upperTime);

        string UnCompressStream(string compressedText);

        string ExtractZipFile(string fileName, string logPath);

        void RemoveTempFile(string logPath);
    }
}
