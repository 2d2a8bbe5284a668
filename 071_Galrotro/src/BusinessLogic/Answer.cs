using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Implements a class answer for transport-methods.
    /// </summary>
    sealed class Answer : IAnswer
    {
        #region Properties (1)

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        public bool Result { get; set; }

        #endregion //Properties

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="Answer"/> class.
        /// </summary>
        public Answer()
        {
        }

        #endregion //Constructors
    }
}
