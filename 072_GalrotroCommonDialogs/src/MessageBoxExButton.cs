/*
 * Holds a button's caption text, a return value string and a cancel flag as plain settable
 * properties, with no validation or change notification.
 */
namespace Galrotro.CommonDialogs
{
    using System.Windows.Forms;

    public sealed class MessageBoxExButton
    {
        private string _text;
        private string _value;
        private bool _isCancelButton;

        /// <summary>
        /// Leaves all three fields at their defaults: null text and value, and false for the cancel
        /// flag.
        /// </summary>
        public MessageBoxExButton()
        {
        }

        /// <summary>
        /// Sets only the text, so Value stays null and IsCancelButton false until assigned.
        /// </summary>
        public MessageBoxExButton(string text)
        {
            this._text = text;
        }

        public MessageBoxExButton(string text, bool isCancelButton, string returnValue)
        {
            this._text = text;
            this._isCancelButton = isCancelButton;
            this._value = returnValue;
        }

        public string Text
        {
            get
            {
                return this._text;
            }
            set
            {
                this._text = value;
            }
        }

        public string Value
        {
            get
            {
                return this._value;
            }
            set
            {
                this._value = value;
            }
        }
        public bool IsCancelButton
        {
            get
            {
                return this._isCancelButton;
            }
            set
            {
                this._isCancelButton = value;
            }
        }

    }
}
