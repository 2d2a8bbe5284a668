using System.ComponentModel;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// A container asks for a new height after laying out its items; a handler may cancel it.
    /// </summary>
    public class HeightAdjustmentRequestEventArgs : CancelEventArgs
    {
        public HeightAdjustmentRequestEventArgs(int requestedHeight, int currentHeight)
        {
            RequestedHeight = requestedHeight;
            CurrentHeight = currentHeight;
        }

        public int RequestedHeight { get; private set; }

        public int CurrentHeight { get; private set; }

        /// <summary>
        /// The change in height asked for: positive to grow, negative to shrink.
        /// </summary>
        public int Adjustment
        {
            get { return RequestedHeight - CurrentHeight; }
        }
    }
}
