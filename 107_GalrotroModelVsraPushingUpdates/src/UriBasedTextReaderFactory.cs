/*
 * Opens a file as a StreamReader and hands it to ReaderCreated subscribers, logging instead of
 * throwing when the file cannot be opened or a handler fails.
 */
namespace Galrotro.Model.VsraPushingUpdates {
    using System;
    using System.Diagnostics;
    using System.IO;

    using Galrotro.Contracts.Model;
    using Galrotro.Data;
    using Galrotro.LogEngine;

    internal sealed class UriBasedTextReaderFactory : ITextReaderFactory
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GalrotroMainBusinessLayer);

        public event EventHandler<GenericEventArgs<TextReader>> ReaderCreated;

        public void DoCreateReader(string path)
        {
            // Without subscribers, the file is not even opened.
            var readerCreated = this.ReaderCreated;
            if (readerCreated != null)
            {
                try
                {
                    using (var reader = new StreamReader(path))
                    {
                        // The reader is disposed as soon as the handlers return, so they must
                        // consume it synchronously; exceptions thrown by the handlers also reach
                        // the catch blocks below, and the last block logs them as errors.
                        readerCreated(this, new GenericEventArgs<TextReader>(reader));
                    }
                }
                catch (FileNotFoundException fileNotFoundException)
                {
                    logger.Log(TraceLevel.Warning, fileNotFoundException, "Unable to create reader for file.");
                }
                catch (IOException ioException)
                {
                    logger.Log(TraceLevel.Warning, ioException, "File is maybe locked.");
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Error, ex, "Unknown error while trying to opening file.");
                }
            }
        }
    }
}
