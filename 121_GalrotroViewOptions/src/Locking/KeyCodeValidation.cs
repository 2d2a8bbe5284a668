/*
 * Filters keys for locking-code entry: it accepts digits and control characters such as Backspace,
 * beeps on anything else, and returns the result through the response pin.
 */
using System.Media;

namespace Galrotro.View.Options.Locking
{
   public class KeyCodeValidation : IKeyCodeValidation
   {
      public void ProcessValidateKeyCode(RequestWithResponsePin<char, bool> request)
      {
         var isValid = char.IsDigit(request.RequestData) || char.IsControl(request.RequestData);
         if (!isValid)
         {
            SystemSounds.Beep.Play();
         }

         request.ResponsePin(isValid);
      }
   }
}
