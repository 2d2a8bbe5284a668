namespace Galrotro.Data
{
    using System;

    /// <summary>
    /// Represents an event argument this an object of type T
    /// </summary>
    /// <typeparam name="T">Any object</typeparam>
    public class GenericEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Readonly, so handlers cannot replace the value passed when the event was raised. A
        /// reference-type T can still be changed through it.
        /// </summary>
        private readonly T value;

        /// <summary>
        /// Represents an event argument this an object of type T
        /// </summary>
        /// <param name="value">Any object</param>
        public GenericEventArgs(T value)
        {
            this.value = value;
        }

        /// <summary>
        /// Get the parameter value
        /// </summary>
        public T Value
        {
            get { return this.value; }
        }
    }
}
