/*
 * Answers key validation requests: digits and control characters such as Backspace pass, anything
 * else beeps, and the reply is sent in every case.
 */
using System.Media;

namespace Galrotro.Gui.View.Options.Locking
{
    public class KeyCodeValidation : IKeyCodeValidation
    {
        public void ProcessValidateKeyCode(RequestWithResponsePin<char, bool> request)
        {
            bool isKeyCodeValid = char.IsDigit(request.RequestData) || char.IsControl(request.RequestData);

            if (!isKeyCodeValid)
            {
                SystemSounds.Beep.Play();
            }

            request.ResponsePin(isKeyCodeValid);
        }
    }
}
