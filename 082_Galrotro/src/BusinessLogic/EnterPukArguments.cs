/*
 * Carries the remaining PUK attempts to a PUK prompt together with a Result for its answer. The
 * internal constructor creates an empty Result, so EnteredPuk starts null and PukWasEntered false
 * until the prompt sets them.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
    internal class EnterPukArguments : IEnterPukArguments
    {
        #region IEnterPukArguments Members

        public int RemainingPukAttempts { get; set; }

        public IEnterPukResult Result { get; set; }

        #endregion IEnterPukArguments Members

        #region Internals

        internal EnterPukArguments()
        {
            Result = new EnterPukResult();
        }

        #endregion Internals
    }

    internal class EnterPukResult : IEnterPukResult
    {
        #region IEnterPukResult Members

        public string EnteredPuk { get; set; }

        public bool PukWasEntered { get; set; }

        #endregion IEnterPukResult Members

        #region Internals

        internal EnterPukResult()
        {
        }

        #endregion Internals
    }
}
