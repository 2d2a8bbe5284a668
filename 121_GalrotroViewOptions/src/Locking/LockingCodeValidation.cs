/*
 * Accepts a locking code only when it is non-empty and 4 to 8 characters long. It answers through
 * the request's response pin and shows an error message only when the request asks for one.
 */
using Galrotro.CommonDialogs;
using Galrotro.Resources;

namespace Galrotro.View.Options.Locking
{
    public class LockingCodeValidation : ILockingCodeValidation
    {
        private const int MinimumCodeLength = 4;
        private const int MaximumCodeLength = 8;

        public void ProcessValidateLockingCode(RequestWithResponsePin<LockingCodeValidationRequest, bool> request)
        {
            LockingCodeValidationRequest lockingCodeValidationRequest = request.RequestData;

            // Null or empty codes fail with their own message, before the length check.
            if(string.IsNullOrEmpty(lockingCodeValidationRequest.Code))
            {
                if(lockingCodeValidationRequest.DisplayError)
                {
                    DisplayMessages.DisplayErrorMessage(Strings.LockingCodeMissing, false);
                }                
                request.ResponsePin(false);
                return;
            }

            // Both bounds are inclusive: "123" fails, "1234" and "12345678" pass, and nine
            // characters fail; the text box's MaxLength of 8 matches the upper bound.
            bool isCodeLengthInRange = lockingCodeValidationRequest.Code.Length >= MinimumCodeLength && lockingCodeValidationRequest.Code.Length <= MaximumCodeLength;

            if(!isCodeLengthInRange && lockingCodeValidationRequest.DisplayError)
            {
                DisplayMessages.DisplayErrorMessage(Strings.LockingConfirmWrongLength, false);
            }
            request.ResponsePin(isCodeLengthInRange);
        }
    }
}
