/*
 * Carries the remaining attempt count and, at construction, builds a ChangePinResult seeded with
 * the same count, exposed as Result.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
    internal class ChangePinArguments : IChangePinArguments
    {
        public ChangePinArguments(int attemptsRemaining)
        {
            AttemptsRemaining = attemptsRemaining;
            Result = new ChangePinResult(attemptsRemaining);
        }

        public int AttemptsRemaining { get; private set; }
        public IChangePinResult Result { get; private set; }
    }
}
