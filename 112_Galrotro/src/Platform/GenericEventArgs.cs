/*
 * Carries one value of any type with an event; the value is fixed at construction and read-only.
 */
using System;

namespace Galrotro.Platform
{
    public class GenericEventArgs<T> : EventArgs
    {
        private readonly T value;

        public T Value
        {
            get
            {
                return value;
            }
        }

        public GenericEventArgs(T value)
        {
            this.value = value;
        }
    }
}
