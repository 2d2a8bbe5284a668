/*
 * Carries the code to validate and whether a failure should show an error message to the user.
 */
namespace Galrotro.Gui.View.Options.Locking
{
    public struct LockingCodeValidationRequest
    {
        public string Code { get; private set; }

        public bool DisplayError { get; set; }
        public LockingCodeValidationRequest(string code, bool displayError) : this()
        {
            Code = code;
            DisplayError = displayError;
        }

    }
}
