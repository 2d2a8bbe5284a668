/*
 * Carries an owner form, caption and message as one INoSimArguments value, filled only by the
 * internal constructor.
 */
using System.Windows.Forms;
using Galrotro.Gui.Interfaces;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Model.SecondaryWindows
{
    internal class NoSimArguments : INoSimArguments
    {
        public Form Owner { get; private set; }

        public string Caption { get; private set; }

        public string Message { get; private set; }

        /// <summary>
        /// Stores each argument as given, with no checks, so null values pass through unchanged.
        /// </summary>
        internal NoSimArguments(Form owner, string caption, string message)
        {
            Owner = owner;
            Caption = caption;
            Message = message;
        }
    }
}
