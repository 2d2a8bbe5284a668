/*
 * Opens the given path as a StreamReader and hands it to ReaderCreated subscribers synchronously,
 * then disposes it when they return, so subscribers must finish reading inside the callback.
 */
using System;
using System.IO;

using Galrotro.LogEngine;

namespace Galrotro.Gui.Model.VsraPushingUpdates
{
    internal sealed class UriBasedTextReaderFactory : ITextReaderFactory
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui);

        public event Action<TextReader> ReaderCreated;
        
        public void DoCreateReader(string path)
        {
            var createdEvent = ReaderCreated;
            // With no subscriber, the file is not opened at all.
            if (createdEvent == null)
            {
                return;
            }

            try
            {
                using (var reader = new StreamReader(path))
                {
                    createdEvent(reader);
                }
            }
            catch(FileNotFoundException fileNotFoundException)
            {
                // FileNotFoundException derives from IOException, so its catch must stay first;
                // exceptions thrown by subscribers, such as the parser, also land in these
                // handlers.
                logger.Log(System.Diagnostics.TraceLevel.Warning, fileNotFoundException, "Unable to create reader for file.");
            }
            catch(IOException ioException)
            {
                logger.Log(System.Diagnostics.TraceLevel.Warning, ioException, "File is maybe locked.");
            }
            catch(Exception exception)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, exception, "Unknown error while trying to opening file.");
            }
        }
    }
}
