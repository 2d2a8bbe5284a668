using System.Windows.Forms;
using Galrotro.Core.CoreInstanceProvider;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl.MessageLoop
{
    /// <summary>
    /// Encapsulates the system command handling
    /// </summary>
    internal sealed class SysCommandHandler : MessageHandler
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SysCommandHandler()
        {
            //MSDN: While processing this message, the window procedure should return zero if it processes this message.
            //If a system command message is sent directly to a window procedure, whether or not the window procedure processes
            //this message depends on the specialized message.
            HandledMessage = 0x0112; // WM_SYSCOMMAND
        }
        /// <summary>
        /// Handles the system command messages
        /// </summary>
        /// <returns>True to suppress processing by the target window. False to handle the message in the target window</returns>
        public override bool Handle(ref Message m)
        {
            var wParam = m.WParam;
            var wParamVal = (uint)wParam.ToInt32();
            // Only an exact SC_MINIMIZE value triggers this. Every other system command passes
            // straight through.
            if (wParamVal == 0xF020u) // SC_MINIMIZE
            {
                // Pending messages are processed before the user-button minimize runs.
                Application.DoEvents(); //recommended to enhance smooth user experience when the window is manually minimized
                MisaliaSettings.Profile.UserButtons.MinimizePrograms();
            }
            // Always false, so the target window still performs the minimize itself.
            return false;
        }
    }
}
