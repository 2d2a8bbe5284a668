using System;

namespace Galrotro.DataAccessor
{
    /// <summary><para type="description">
    /// Defines the condition arguments in the event a DetermineHandler is executing.
    /// </para></summary>
    [Serializable]
    public sealed class ConditionEventArgs : EventArgs
    {
        /// <summary>
        /// Null only when the parameterless constructor was used. Both the setter and the other
        /// constructor refuse null.
        /// </summary>
        private ConditionDef condition;
        /// <summary><para type="description">
        /// Gets or sets the <see cref="ConditionDef"/> object for this instance of ConditionEventArgs.
        /// </para></summary>
        public ConditionDef Condition
        {
            get { return condition; }
            set
            {
                // Rejecting null keeps Condition non-null once it has been assigned, though not
                // when the parameterless constructor was used.
                if (value == null)
                    throw new ArgumentNullException("value");
                condition = value;
            }
        }

        /// <summary><para type="description">
        /// Initializes a new instance of the ConditionEventArgs class.
        /// </para></summary>
        /// <seealso cref="ConditionEventArgs(ConditionDef)"/>
        public ConditionEventArgs() { condition = null; }

        /// <summary><para type="description">
        /// Initializes a new instance of the ConditionEventArgs class.
        /// </para></summary>
        /// <param name="condition">
        /// The condition to use for this instance of ConditionEventArgs.
        /// </param>
        /// <exception cref="System.ArgumentNullException">Thrown if operand is a null reference.</exception>
        /// <seealso cref="ConditionEventArgs()"/>
        public ConditionEventArgs(ConditionDef condition)
        {
            // The guard here matches the property setter, so both ways of supplying a condition
            // apply the same rule.
            if (condition == null)
                throw new ArgumentNullException("condition");
            this.condition = condition;
        }

        /// <summary><para type="description">
        /// Creates and returns a string representation of the
        /// ConditionEventArgs class.
        /// </para></summary>
        /// <returns><para type="description">
        /// The string representation of the Condition class.
        /// </para></returns>
        public override string ToString()
        {
            // If condition is null, string concatenation yields just the prefix and does not
            // throw.
            return "ConditionEventArgs: " + condition;
        }

    } // End of ConditionEventArgs
}
