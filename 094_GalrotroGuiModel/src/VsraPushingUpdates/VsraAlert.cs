/*
 * Holds one alert's title, message text and creation date; the internal constructor sets the
 * values once, and they are read-only from outside.
 */
using System;

using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.VsraPushingUpdates
{
    internal sealed class VsraAlert : IVsraAlert
    {
        internal VsraAlert(string title, string message, DateTime creationDate)
        {
            Title = title;
            Message = message;
            CreationDate = creationDate;
        }

        #region IVsraAlert Members

        public string Title { get; private set; }
        public string Message { get; private set; }
        public DateTime CreationDate { get; private set; }

        #endregion

    }
}
