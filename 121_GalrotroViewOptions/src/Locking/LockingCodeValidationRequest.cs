/*
 * Carries a code to validate and whether a failure should show a message; Code can be set only at
 * construction.
 */
namespace Galrotro.View.Options.Locking
{
    public struct LockingCodeValidationRequest
    {
        public string Code { get; private set; }
        public bool DisplayError { get; set; }

        public LockingCodeValidationRequest(string code, bool displayError)
            : this()
        {
            Code = code;
            DisplayError = displayError;
        }
    }
}
