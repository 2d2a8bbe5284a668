/*
 * Holds old and new PIN strings and a PinGiven flag, all freely settable, plus an attempt count
 * fixed at construction.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
    internal class ChangePinResult : IChangePinResult
    {
        public ChangePinResult(int attemptsRemaining)
        {
            AttemptsRemaining = attemptsRemaining;
        }

        public string OldPin { get; set; }
        public string NewPin { get; set; }
        public bool PinGiven { get; set; }

        public int AttemptsRemaining { get; private set; }
    }
}
