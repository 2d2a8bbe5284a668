/*
 * Pairs the arguments for entering a new PIN with their result object. The internal constructor
 * creates the result at once and stores the given PUK in it. EnteredPin stays null and
 * PinWasEntered false until whoever handles the request fills them in.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
    internal class EnterNewPinArguments : IEnterNewPinArguments
    {
        #region IEnterNewPinArguments Members

        public IEnterNewPinResult Result { get; set; }

        #endregion IEnterNewPinArguments Members

        #region Internals

        internal EnterNewPinArguments(string puk)
        {
            Result = new EnterNewPinResult(puk);
        }

        #endregion Internals
    }

    internal class EnterNewPinResult : IEnterNewPinResult
    {
        #region IEnterNewPinResult Members

        public string EnteredPuk { get; set; }

        public string EnteredPin { get; set; }

        public bool PinWasEntered { get; set; }

        #endregion IEnterNewPinResult Members

        #region Internals

        internal EnterNewPinResult(string puk)
        {
            EnteredPuk = puk;
        }

        #endregion Internals
    }
}
