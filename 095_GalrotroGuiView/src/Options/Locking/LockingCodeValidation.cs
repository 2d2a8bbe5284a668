/*
 * Checks a requested locking code and answers through the request's response callback, showing an
 * error first only when the request asks for it. A null or empty code gets its own message and a
 * false answer.
 */
using Galrotro.CommonDialogs;
using Galrotro.Resources;

namespace Galrotro.Gui.View.Options.Locking
{
    public class LockingCodeValidation : ILockingCodeValidation
    {
        private const int MinimumCodeLength = 4;
        private const int MaximumCodeLength = 8;

        public void ProcessValidateLockingCode(RequestWithResponsePin<LockingCodeValidationRequest, bool> request)
        {
            var data = request.RequestData;
            if (string.IsNullOrEmpty(data.Code))
            {
                if (data.DisplayError)
                    DisplayMessages.DisplayErrorMessage(Strings.LockingCodeMissing, false);
                request.ResponsePin(false);
                return;
            }

            // Both bounds are inclusive: "123" (3 characters) fails, "1234" and "12345678" pass,
            // and "123456789" (9 characters) fails.
            var isValidCode = data.Code.Length >= MinimumCodeLength && data.Code.Length <= MaximumCodeLength;

            if (!isValidCode && data.DisplayError)
                DisplayMessages.DisplayErrorMessage(Strings.LockingConfirmWrongLength, false);

            request.ResponsePin(isValidCode);
        }
    }
}
