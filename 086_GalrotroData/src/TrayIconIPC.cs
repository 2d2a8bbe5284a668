using System;
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
    #region State

    /// <summary>
    /// Group of settings passed to the client on app launch.
    /// </summary>
    [Serializable]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public sealed class TrayIconIPC
    {
        // Defined Window message to be posted to the Tray Icon from other clients
        // as if the notification had just come in.
        private int pongReceivedMessage = 0x8000 + 1928;

        // Defined Window message to be used as a response for message notification
        private int pongReceivedMessageResult = 0x8000 + 1931;

        // Defined Window message for forcing notification window
        // to encompass current state
        private int pongReceivedMessageForce = 0x8000 + 1932;

        // Defined message name for registering security
        private string pongReceivedMessageName = "{DD71B4BF-BE2C-4a8c-9E30-90A3ACBD1B88}";

        // Next 4 parameters we will pass in WM_COPYDATA messages
        private string sPongName = string.Empty;// our tray icon name to send data to

        //
        // Getters and setters
        //
        public int PongReceivedMessage
        {
            get { return this.pongReceivedMessage; }
            set { this.pongReceivedMessage = value; }
        }

        /// <summary>
        /// 0x8000 is WM_APP. The defaults are Message 34696 (0x8000 + 1928), Result 34699 and Force
        /// 34700.
        /// </summary>
        public int PongReceivedMessageForce
        {
            get { return this.pongReceivedMessageForce; }
            set { this.pongReceivedMessageForce = value; }
        }

        public int PongReceivedMessageResult
        {
            get { return this.pongReceivedMessageResult; }
            set { this.pongReceivedMessageResult = value; }
        }

        /// <summary>
        /// Name string used for registering the message; the sender and the receiver must use the
        /// same string.
        /// </summary>
        public string PongReceivedMessageName
        {
            get { return this.pongReceivedMessageName; }
            set { this.pongReceivedMessageName = value; }
        }

        public string PongName
        {
            get { return this.sPongName; }
            set { this.sPongName = value; }
        }
    }
    #endregion
}
