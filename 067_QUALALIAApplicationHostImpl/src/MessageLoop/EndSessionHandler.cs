using System.Diagnostics;
using System.Windows.Forms;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl.MessageLoop
{
    /// <summary>
    /// Encapsulates the handling of special window message end session
    /// </summary>
    internal sealed class EndSessionHandler : MessageHandler
    {
        #region [Private Constants]

        private const int WM_CLOSE = 0x0010;
        private const int WM_QUERYENDSESSION = 0x0011;

        #endregion

        private readonly Logger logger;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">To which message this instance will be listening</param>
        public EndSessionHandler(string message)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.ApplicationHost);

            // Any other name leaves HandledMessage at 0.
            if (message == "CLI_WM_ENDSESSION")
            {
                HandledMessage = 0x0016; // CLI_WM_ENDSESSION == WM_ENDSESSION
                return;
            }

            if (message == "WM_QUERYENDSESSION")
            {
                HandledMessage = WM_QUERYENDSESSION;
                return;
            }
           
            if (message == "WM_CLOSE")
            {
                HandledMessage = WM_CLOSE;
            }
        }

        /// <summary>
        /// Handles the end session related messages
        /// </summary>
        /// <returns>True to suppress processing by the target window. False to handle the message in the target window</returns>
        public override bool Handle(ref Message m)
        {
            var lParam = (long)m.LParam;

            // The check uses m.Msg, not HandledMessage, so any instance reacts to all three
            // messages.
            if (m.Msg == 0x0016)// 0x0016 == WM_ENDSESSION
            {
                var wParam = (int)m.WParam;
                logger.Log(TraceLevel.Info, "WindowsMessage: CLI_WM_ENDSESSION WParam=" + wParam + ", LParam=" + lParam);
                // When the session ends, WM_ENDSESSION is rewritten into WM_CLOSE with result 0 and
                // passed on, so the target window runs its close handling.
                if (wParam != 0)
                {
                    m.Msg = WM_CLOSE;
                    m.Result = (System.IntPtr)0;
                }
            }
            else if (m.Msg == WM_QUERYENDSESSION)
            {
                logger.Log(TraceLevel.Info, "WindowsMessage: WM_QUERYENDSESSION LParam=0x" + lParam.ToString("X"));
                // A result of 1 lets the session end.
                m.Result = (System.IntPtr)1;
            }
            else if (m.Msg == WM_CLOSE)
            {
                logger.Log(TraceLevel.Info, "WindowsMessage: WM_CLOSE");
            }
            // Never suppresses. The target window always gets the message, possibly rewritten.
            return false;
        }
    }
}
