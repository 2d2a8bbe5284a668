/*
 * Carries the number of PIN attempts still remaining for a change-PIN request, and pairs it with a
 * ChangePinResult built from that same count.
 */
using Galrotro.Core.Contracts;
using Galrotro.Resources;

namespace Galrotro.View.Device
{
    internal class ChangePinArguments : IChangePinArguments
    {
		#region properties

        public int AttemptsRemaining { get; private set; }

        public IChangePinResult Result { get; private set; }

		#endregion properties

        #region methods

        internal ChangePinArguments(int attemptsRemaining)
        {
            AttemptsRemaining = attemptsRemaining;
            Result = new ChangePinResult(attemptsRemaining);
        }

		#endregion methods
    }
}
