/*
 * Treats an ArrayList as a stack of strings whose top is the last element, so pushes append and
 * pops remove from the end.
 */
namespace Galrotro.LogEngine
{
    using System.Collections;
    using System.Diagnostics;


    internal class PeekableStringStack : ArrayList
    {
        [DebuggerStepThrough]
        internal string Peek()
        {
            if (this.Count > 0)
            {
                return (string) this[this.Count - 1];
            }
            // An empty stack gives null instead of throwing.
            return null;
        }

        [DebuggerStepThrough]
        internal void Pop()
        {
            // This guard makes Pop on an empty stack a no-op.
            if (this.Count > 0)
            {
                this.RemoveAt(this.Count - 1);
            }
        }

        [DebuggerStepThrough]
        internal void Push(string className)
        {
            this.Add(className);
        }
    }
}
