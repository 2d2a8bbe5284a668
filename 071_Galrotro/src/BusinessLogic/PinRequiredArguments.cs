using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Carries prompt data to the PIN dialog and its answer back. Result is never null after
    /// construction, unless a caller replaces it.
    /// </summary>
    internal class PinRequiredArguments : IPinRequiredArguments
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PinRequiredArguments"/> class.
        /// </summary>
        public PinRequiredArguments()
        {
            this.Result = new PinRequiredResult();
        }

        #region IPinRequiredArguments Members
        /// <summary>
        /// Gets or sets a value indicating whether [save pin allowed].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [save pin allowed]; otherwise, <c>false</c>.
        /// </value>
        public bool SavePinAllowed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [save pin].
        /// </summary>
        /// <value><c>true</c> if [save pin]; otherwise, <c>false</c>.</value>
        public bool SavePin { get; set; }

        /// <summary>
        /// Gets or sets the attempts remaining.
        /// </summary>
        /// <value>The attempts remaining.</value>
        public int AttemptsRemaining { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="PinRequiredArguments"/> is a toggle request.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if it is a toggle requestPin; otherwise, <c>false</c>.
        /// </value>
        public bool IsToggleRequestPin { get; set; }

        /// <summary>
        /// Gets or sets the result of the required pin dialog.
        /// </summary>
        /// <value>The result.</value>
        public IPinRequiredResult Result { get; set; }
        #endregion
    }
}
