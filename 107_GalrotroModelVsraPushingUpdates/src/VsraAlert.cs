namespace Galrotro.Model.VsraPushingUpdates {
    using System;
    using Galrotro.Contracts.Model;

    /// <summary>
    /// Immutable value holder for one parsed alert; CreationDate is DateTime.MinValue when the
    /// source date is missing or unparsable.
    /// </summary>
    internal sealed class VsraAlert : IVsraAlert
    {
        public VsraAlert(string title, string message, DateTime creationDate)
        {
            Title = title;
            Message = message;
            CreationDate = creationDate;
        }

        /// <summary>Gets the title.</summary>
        /// <value>The title.</value>
        public string Title { get; private set; }

        /// <summary>Gets the message.</summary>
        /// <value>The message.</value>
        public string Message { get; private set; }

        /// <summary>Gets the creation date.</summary>
        /// <value>The creation date.</value>
        public DateTime CreationDate { get; private set; }
    }
}
