/*
 * Exception for a failed input check. It carries the control that failed in ValidatedControl, so a
 * catcher knows which field the message concerns.
 */
using System;
using System.Windows.Forms;


namespace Galrotro.View.Connection
{
    public class ValidationException : Exception
    {
        public Control ValidatedControl { get; private set; }

        public ValidationException(string message, Control validatedControl)
            : base(message)
        {
            ValidatedControl = validatedControl;
        }
    }
}
