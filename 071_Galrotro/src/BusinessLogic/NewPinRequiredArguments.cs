using System;
using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Represends <see cref="INewPinRequiredArguments">INewPinRequiredArguments</see> interface.
    /// </summary>
    internal class NewPinRequiredArguments : INewPinRequiredArguments
    {
        #region INewPinRequiredArguments implementation

        /// <summary>
        /// Gets Personal UnblockingKey.
        /// </summary>
        public string Puk { get; private set; }

        /// <summary>
        /// Gets or sets result container;
        /// </summary>
        /// <value>
        /// Object implements <see cref="INewPinRequiredResult">INewPinRequiredResult</see> interface.
        /// </value>
        public INewPinRequiredResult Result { get; set; }

        #endregion

        /// <summary>
        /// Construct arguments interface.
        /// </summary>
        /// <param name="puk">Personal UnblockingKey</param>
        public NewPinRequiredArguments(string puk)
        {
            // The same PUK is passed to the result object, which is created at once so that Result
            // is never null after construction.
            this.Puk = puk;
            this.Result = new NewPinRequiredResult(puk);
        }
    }
}
