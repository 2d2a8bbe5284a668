/*
 * Checks the logger provider. A known logger's line reaches the default log file with its prefix,
 * and a value outside the logger-type enum is refused. The file is written in the background, so
 * the helper rereads it until the line turns up.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Galrotro.LogEngine;
using Xunit;

namespace Galrotro.Tests
{
    public class LogEngineTests
    {
        [Fact]
        public void KnownLoggerWritesItsLineWithItsPrefixToTheLogFile()
        {
            Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.FenreTix, "T1");
            string marker = "log line " + Guid.NewGuid();
            // The line is logged before the loggers are opened and is still expected in the file
            // once OpenAllLoggers runs.
            logger.Log(TraceLevel.Error, marker);
            LoggerProvider.OpenAllLoggers();

            string line = WaitForLine(LoggerProvider.GetDefaultLogFileName(), marker);
            Assert.NotNull(line);
            // The FenreTix logger named T1 writes this prefix into its line.
            Assert.Contains("FEN T1", line);
        }

        [Fact]
        public void UnknownLoggerTypeIsRefused()
        {
            // Casting -1 yields a value that no enum member has.
            Assert.Throws<ArgumentException>(() => LoggerProvider.GetKnownLogger((KnownLoggerType)(-1)));
        }

        /// <summary>The log file is opened on the thread pool: read it until the line is there.</summary>
        internal static string WaitForLine(string file, string marker)
        {
            // Up to 100 reads, 100 ms apart (about 10 s); returns null if the marker never
            // appears.
            for (int i = 0; i < 100; i++)
            {
                if (File.Exists(file))
                {
                    // Sharing ReadWrite and Delete lets the file be read while the logger still
                    // holds it open for writing.
                    using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
                    {
                        string text;
                        while ((text = reader.ReadLine()) != null)
                        {
                            if (text.Contains(marker))
                            {
                                return text;
                            }
                        }
                    }
                }

                Thread.Sleep(100);
            }

            return null;
        }
    }
}
