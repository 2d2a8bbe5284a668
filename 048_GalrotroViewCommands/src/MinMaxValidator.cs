using System;
using Galrotro.CommonDialogs;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// This class contains the rules used to validate the tool tip delay value.
    /// </summary>
    public class MinMaxValidator : IValidator, IOptionConverter
    {
        /// <summary>
        /// This property holds the min value of the tool tip.
        /// </summary>
        public int Minimum { get; set; }

        /// <summary>
        /// This property holds the max value of the tool tip.
        /// </summary>
        public int Maximum { get; set; }

        /// <summary>
        /// This constructor initializes the validation values.
        /// </summary>
        /// <param name="min">This field holds the min value.</param>
        /// <param name="max">This field holds the max value.</param>
        public MinMaxValidator(int min, int max)
        {
            // No check that min is at most max; if min exceeds max, every value fails validation.
            Minimum = min;
            Maximum = max;
        }

        /// <summary>
        /// This method displays warnings for wrong user input on the tool tip delay textbox.
        /// </summary>
        /// <param name="invalidValue">This object represents to invalid user input.</param>
        public virtual void DisplayWarning(object invalidValue)
        {
            // The same generic message is shown whatever the invalid value was.
            DisplayMessages.DisplayWarningMessage(Strings.InvalidValue);
        }

        /// <summary>
        /// This method validates the user input for the tool tip delay.
        /// </summary>
        /// <param name="value">This object represents the users input on the tool the delay inputbox.</param>
        /// <returns>This return true if user input is valid else false.</returns>
        public virtual bool Validate(object value)
        {
            // An already converted option is checked on its typed value, without parsing its text.
            var option = value as Option<int>;
            if (option != null)
            {
                var typedValue = option.TypedValue;
                // Both bounds are inclusive: with 1..60, both 1 and 60 pass and 61 fails.
                return Minimum <= typedValue && typedValue <= Maximum;
            }

            int number;
            // Values that are neither string nor int are rejected here, not thrown on.
            if (!this.TryParse(value, out number))
            {
                return false;
            }

            return Minimum <= number && number <= Maximum;
        }

        private bool TryParse(object value, out int number)
        {
            // A null value throws NullReferenceException here, from both Validate and Convert.
            Type t = value.GetType();
            if (t == typeof(string))
            {
                // Only integer text in the Int32 range parses; "5.0", an empty string or an
                // overflowing number fail.
                if (!Int32.TryParse(value as string, out number))
                {
                    return false;
                }
            }
            else if (t == typeof(int))
            {
                number = (int)value;
            }
            else
            {
                // -1 only fills the out parameter; callers use it only when the method returns
                // true.
                number = -1;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Converts value to IOption 
        /// </summary>
        /// <param name="value">Value to convert.(string or int)</param>
        /// <returns>IOption type instance.</returns>
        public IOption Convert(object value)
        {
            // Options are passed through unchanged, without a range check.
            if (value is Option<int>)
            {
                return value as Option<int>;
            }

            int number;
            if (!this.TryParse(value, out number))
            {
                // Unparsable input gives null rather than an exception.
                return null;
            }

            // Convert does not check the range; callers must call Validate separately.
            return new Option<int>(value.ToString(), number, true);
        }
    }
}
