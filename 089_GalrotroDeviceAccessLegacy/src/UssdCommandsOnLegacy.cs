using System;
using System.Diagnostics;
using System.Text;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.LegacyWrapper;
using Galrotro.LogEngine;
using Action = Galrotro.Base.Contracts.Action;

namespace Galrotro.DeviceAccess.Legacy
{
    /// <summary>
    /// Handles USSD commands
    /// </summary>
    internal class UssdCommandsOnLegacy
    {
        #region fields

        private static UssdCommandsOnLegacy singleton;
        private static readonly object      singletonLock;
        private readonly Logger              logger;

        #endregion

        /// <summary>
        /// Data coding scheme used for sent USSD commands
        /// </summary>
        private const byte CbsScheme = 15;

        /// <summary>
        /// Initializes the class
        /// </summary>
        static UssdCommandsOnLegacy()
        {
            singleton = null;
            singletonLock = new object();
        }

        /// <summary>
        /// Gets an instance of the service
        /// </summary>
        /// <returns>Our singleton object</returns>
        internal static UssdCommandsOnLegacy GetObject()
        {
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new UssdCommandsOnLegacy();
                }

                return singleton;
            }
        }

        /// <summary>
        /// Preventing instantiation
        /// </summary>
        private UssdCommandsOnLegacy()
        {
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Default, "USSD-LEGACY");
            this.logger.Log(TraceLevel.Info, "created");
        }

        /// <summary>
        /// Registers to legacy
        /// </summary>
        internal void AddListeners()
        {
            this.logger.Log(TraceLevel.Info, "AddListeners");

            // Removing before adding keeps a second AddListeners call from subscribing
            // OnUssdMessage twice. The other two handlers are added without this guard, so
            // repeated calls do stack them.
            ObraTo.MWan.UssdMessage -=
                new System.EventHandler<UssdMessageEventArgs>(this.OnUssdMessage);
            ObraTo.MWan.UssdMessage +=
                new System.EventHandler<UssdMessageEventArgs>(this.OnUssdMessage);

            ObraTo.MWan.CardNotDetected +=
                new EventHandler<WanEventArgs>(this.OnCardNotDetected);

            ObraTo.DM.DeviceDeselected += 
                new EventHandler<TickCountEventArgs>(this.OnDeviceDeselected);
        }

        /// <summary>
        /// Unregisters from legacy
        /// </summary>
        internal void RemoveListeners()
        {
            this.logger.Log(TraceLevel.Info, "RemoveListeners");

            // Removing a handler that was never added has no effect, so this may run before
            // AddListeners.
            ObraTo.MWan.UssdMessage -=
                new EventHandler<UssdMessageEventArgs>(this.OnUssdMessage);
            ObraTo.MWan.CardNotDetected -=
                new EventHandler<WanEventArgs>(this.OnCardNotDetected);

            ObraTo.DM.DeviceDeselected -=
                new EventHandler<TickCountEventArgs>(this.OnDeviceDeselected);
        }

        /// <summary>
        /// Sends a USSD command to the device
        /// </summary>
        internal void SendUssdCommand(string command)
        {
            this.logger.Log(TraceLevel.Info, "SendUssdCommand: {0}", command);
            // Characters outside ASCII become '?' here, so the command sent may differ from the
            // string passed in.
            ASCIIEncoding asciiEncoder = new ASCIIEncoding();
            // The length passed is the byte count, which for ASCII equals the character count.
            byte[]        ussdCommand  = asciiEncoder.GetBytes(command);
                ((MWanImplementation)ObraTo.MWan).SendUssdCommand(
                    ussdCommand, ussdCommand.GetLength(0), UssdCommandsOnLegacy.CbsScheme);
        }

        /// <summary>
        /// Notifies that the device is gone
        /// </summary>
        internal event Action DeviceGone;

        /// <summary>
        /// Raised with the status, the payload and the data coding scheme of a received USSD message.
        /// The payload may be null and should be treated appropriately.
        /// </summary>
        internal event Galrotro.Base.Contracts.Action<string, byte[], string> ValidReceivedCommand;

        /// <summary>
        /// Raised when a received USSD message cannot be processed.
        /// </summary>
        internal event System.Action<string> InvalidReceivedCommand;

        /// <summary>
        /// Handles USSD messages received from legacy.
        /// </summary>
        private void OnUssdMessage(object sender, UssdMessageEventArgs args) 
        {
            this.logger.Log(TraceLevel.Info, "OnUssdMessage");
            // This throws on the raising thread rather than reporting through
            // InvalidReceivedCommand.
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }
            WanUssdStatus status      = args.Status;
            int           length      = args.Length;
            byte          cbsDcs      = args.CbsDcs;
            Tracer        entryTracer = new Tracer("Status=" + status + "; Length=" + length + "; CbsDcs=" + cbsDcs);

            try
            {
                if (args.ByteArray != null)
                {
                    byte[] byteArray = args.ByteArray;

                    // Both rejection paths below report an empty string, so subscribers cannot
                    // tell outdated from no-device.
                    String invalidCommandResult = String.Empty;

                    // A message stamped before the current device selection is dropped, so a reply
                    // from a removed modem is not delivered.
                    if (ObraTo.DM.IsOutdated(args.TickCount))
                    {
                        entryTracer.WriteTraceLine("Is outdated");
                        DelegateHandlerProvider.AsyncInvoke<string>(this.InvalidReceivedCommand, invalidCommandResult);
                        return;
                    }

                    if (ObraTo.DM.CurDev == null)
                    {
                        entryTracer.WriteTraceLine("CurDev is null");
                        DelegateHandlerProvider.AsyncInvoke<string>(this.InvalidReceivedCommand, invalidCommandResult);
                        return;
                    }

                    // Bytes are appended as decimal numbers with no separator, e.g. {1, 23} traces
                    // as "123".
                    System.Text.StringBuilder sb = new System.Text.StringBuilder(byteArray.Length);
                    for(int i = 0; i < byteArray.Length; i++)
                    {
                        sb.Append(byteArray[i]);
                    }
                    entryTracer.WriteTraceLine("UssdResponseOnLegacey" + sb.ToString() + "ArrayLength=" + byteArray.Length);
                    // The status is sent as its numeric byte value in text and the coding scheme
                    // as decimal text, e.g. "15".
                    DelegateHandlerProvider.AsyncInvoke<string, byte[], string>(this.ValidReceivedCommand, ((byte)status).ToString(), byteArray, cbsDcs.ToString());
                }
                else
                {
                    // A null payload skips the outdated and no-device checks and is always
                    // reported as valid.
                    DelegateHandlerProvider.AsyncInvoke<string, byte[], string>(this.ValidReceivedCommand, ((byte)status).ToString(), (byte[])null, cbsDcs.ToString());
                }
            }
            catch (Exception e)
            {
                entryTracer.WriteErrorLine(e);
                // Any failure, including one in tracing, is reported as an invalid command instead
                // of reaching the driver.
                DelegateHandlerProvider.AsyncInvoke<string>(this.InvalidReceivedCommand, String.Empty);
            }
            finally
            {
                // Runs on every path, including the early returns above.
                entryTracer.Dispose();
            }
        }

        /// <summary>
        /// This delegate handles cases where the card is no longer detected.
        /// </summary>
        private void OnCardNotDetected(object sender, WanEventArgs args) 
        {
            this.logger.Log(TraceLevel.Info, "OnCardNotDetected");
            // Card loss and deselection both raise the same event, so subscribers see no
            // difference.
            DelegateHandlerProvider.AsyncInvoke(this.DeviceGone);
        }

        /// <summary>
        /// This delegate handles cases where the device is removed from the device selector.
        /// </summary>
        private void OnDeviceDeselected(object sender, TickCountEventArgs args)
        {
            this.logger.Log(TraceLevel.Info, "OnDeviceDeselected");
            DelegateHandlerProvider.AsyncInvoke(this.DeviceGone);
        }
    }
}
