/*
 * Sends USSD commands and turns the replies into events. Callers share one lazily created
 * instance. SendUssdCommand encodes the command text as ASCII and passes it to the MWan
 * implementation with a fixed coding scheme. After AddListeners, USSD replies from MWan are
 * checked against device state and status, then decoded into a string. The result is raised
 * asynchronously through DelegateHandler as a valid or invalid reply, and card loss or device
 * deselection is raised as DeviceGone. RemoveListeners detaches the three MWan and device-manager
 * subscriptions.
 */
using System;
using System.Diagnostics;
using Galrotro.DeviceAccess.Contracts;
using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;
using Galrotro.Base.Contracts;
using System.Text;
using Galrotro.Data;
using System.Runtime.CompilerServices;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Obridex
{
    internal class UssdCommandsOnPelsaTor
    {
        /// <summary>
        /// This delegate handler helps to raise the event for USSD incoming.
        /// </summary>
        private Action<EventArgs> mDeviceGoneHandler;
        /// <summary>
        /// The valid handler receives the decoded reply text. The invalid handler always receives
        /// an empty string: for an outdated reply, when no device is current, or after an
        /// exception.
        /// </summary>
        private Action<string> mValidReceivedCommandHandler;
        private Action<string> mInvalidReceivedCommandHandler;

        // this is the CBS scheme for 7bit
        private const byte CbsScheme = 15;

        #region singleton implementatation

        /// <summary>
        /// singleton object of the USSD SMI API class
        /// </summary>
        private static UssdCommandsOnPelsaTor singleton = null;
        /// <summary>
        /// lock this object to prevent parallel intitialisation
        /// </summary>
        private static object singletonLock = new object();

        /// <summary>
        /// returning the singleton object
        /// </summary>
        /// <returns></returns>
        internal static UssdCommandsOnPelsaTor GetObject()
        {
            // The lock makes sure lazy creation happens at most once, even when the first calls
            // race. Every caller then shares one instance and therefore one set of event
            // subscribers.
            lock ( singletonLock )
            {
                if ( singleton == null )
                    singleton = new UssdCommandsOnPelsaTor();
                return singleton;
            }
        }



        #endregion

        private readonly Logger logger;
        /// <summary>
        /// The constructor is private, so GetObject is the only way to obtain an instance.
        /// </summary>
        private UssdCommandsOnPelsaTor()
        {
            logger = LoggerProvider.GetKnownLogger( KnownLoggerType.VMobileGeneral, "USSD-OBRIDEX" );

            logger.Log(TraceLevel.Info, "created");
        }

        internal void AddListeners()
        {
            logger.Log( TraceLevel.Info, "AddListeners" );
            // Removing before adding means a repeated AddListeners call does not subscribe
            // OnUssdMessage twice, which would decode and raise every reply twice.
            ObraTo.MWan.UssdMessage -= OnUssdMessage;
            ObraTo.MWan.UssdMessage += OnUssdMessage;
            ObraTo.MWan.CardNotDetected += OnCardNotDetected;
            ObraTo.DM.DeviceDeselected += OnDeviceDeselected;
        }

        internal void RemoveListeners()
        {
            logger.Log( TraceLevel.Info, "RemoveListeners" );
            ObraTo.MWan.UssdMessage -= OnUssdMessage;
            ObraTo.MWan.CardNotDetected -= OnCardNotDetected;
            ObraTo.DM.DeviceDeselected -= OnDeviceDeselected;
        }

        /// <summary>
        /// sending a USSD command
        /// </summary>
        /// <param name="command">USSD code to send</param>
        internal void SendUssdCommand( string command )
        {
            logger.Log(TraceLevel.Info, "SendUssdCommand: {0}", new object[] { command });

            ASCIIEncoding ascii = new ASCIIEncoding();
            // ASCIIEncoding replaces characters outside 0–127 with '?'. The length passed along is
            // the byte count, for example 5 for "*100#".
            byte[] b = ascii.GetBytes(command);

            // The cast throws InvalidCastException if ObraTo.MWan is not an MWanImplementation.
            MWanImplementation MWan = (MWanImplementation)ObraTo.MWan;

            MWan.SendUssdCommand( b, b.GetLength(0), UssdCommandsOnPelsaTor.CbsScheme );
        }

        /// <summary>
        /// Notifies that the card has been removed while it is being used by obridex
        /// </summary>
        internal event Action<EventArgs> DeviceGone
        {
            // Synchronized instance accessors lock on this object, so concurrent subscribe and
            // unsubscribe calls run one at a time.
            [MethodImpl( MethodImplOptions.Synchronized )]
            add { mDeviceGoneHandler += value; }

            [MethodImpl( MethodImplOptions.Synchronized )]
            remove { mDeviceGoneHandler -= value; }
        }

        /// <summary>
        /// Notifies that the valid reply to USSD request was received 
        /// The reply is the string
        /// </summary>
        internal event Action<string> ValidReceivedCommand
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add { mValidReceivedCommandHandler += value; }

            [MethodImpl( MethodImplOptions.Synchronized )]
            remove { mValidReceivedCommandHandler -= value; }
        }

        /// <summary>
        /// Notifies that the invalid reply to USSD request was received 
        /// </summary>
        internal event Action<string> InvalidReceivedCommand
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add { mInvalidReceivedCommandHandler += value; }

            [MethodImpl( MethodImplOptions.Synchronized )]
            remove { mInvalidReceivedCommandHandler -= value; }
        }

        /// <summary>
        /// processing the incoming USSD message
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnUssdMessage( object sender, UssdMessageEventArgs args )
        {
            logger.Log(TraceLevel.Info, "OnUssdMessage");

            if ( args == null )
                throw new ArgumentNullException( "args" );

            WanUssdStatus Status = args.Status;
            Int32 Length = args.Length;
            Byte CbsDcs = args.CbsDcs;

            using ( Tracer t = new Tracer( "Status=" + Status + "; Length=" + Length + "; CbsDcs=" + CbsDcs ) )
            {
                try
                {
                    Byte[] ReceivedMessage = args.ByteArray;
                    String UssdReply = String.Empty;
                    // These device checks run before the status is inspected, so an outdated reply
                    // or a missing device reports invalid even when the status is an error.
                    if ( ObraTo.DM.IsOutdated( args.TickCount ) )
                    {
                        t.WriteTraceLine( "Is outdated" );

                        DelegateHandler.AsyncInvoke( mInvalidReceivedCommandHandler, UssdReply );
                        return;
                    }
                    else if ( ObraTo.DM.CurDev == null )
                    {
                        t.WriteTraceLine( "CurDev is null" );

                        DelegateHandler.AsyncInvoke( mInvalidReceivedCommandHandler, UssdReply );
                        return;
                    }

                    // Info statuses with bytes present, and any status not listed here, continue
                    // on to decoding. Listed error statuses end with only a trace line and no
                    // event.
                    switch ( Status )
                    {
                        case WanUssdStatus.USSD_INFO_LIST:
                        case WanUssdStatus.USSD_INFO_NONE:
                            if ( ReceivedMessage == null )
                            {
                                t.WriteTraceLine( "UssdMessage returned a null pointer as result" );

                                // This return raises no event, so subscribers are not told about
                                // an empty info reply.
                                return;
                            }
                            break;
                        case WanUssdStatus.USSD_ERROR_BUSY:
                        case WanUssdStatus.USSD_ERROR_INCOMPATIBLE:
                        case WanUssdStatus.USSD_ERROR_NO_RESPONSE:
                        case WanUssdStatus.USSD_ERROR_REJECTED:
                        case WanUssdStatus.USSD_ERROR_UNKNOWN:
                            t.WriteTraceLine( "UssdMessage returned Error: WanUssdStatus =" + Status );

                            return;
                    }

                    UssdReply = ConvertByteArrayToString( ReceivedMessage, CbsDcs );

                    t.WriteTraceLine( "Message:>" + UssdReply + "<" );

                    // For statuses outside the two info values, the text is decoded only for the
                    // trace, and no event follows.
                    if ( Status != WanUssdStatus.USSD_INFO_NONE && Status != WanUssdStatus.USSD_INFO_LIST )
                    {
                        t.WriteTraceLine( "Status=" + Status.ToString() );

                        return;
                    }
                    DelegateHandler.AsyncInvoke( mValidReceivedCommandHandler, UssdReply );
                }
                catch ( Exception inEx )
                {
                    // Any exception, including one thrown while decoding, is reported to
                    // subscribers as an invalid reply with an empty string.
                    t.WriteErrorLine( inEx );

                    DelegateHandler.AsyncInvoke( mInvalidReceivedCommandHandler, String.Empty );
                }
            }
        }

        /// <summary>
        /// processing the disconnect
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnCardNotDetected( object sender, WanEventArgs args )
        {
            logger.Log(TraceLevel.Info, "OnCardNotDetected");

            // Card loss and device deselection both surface as the same DeviceGone event with
            // EventArgs.Empty.
            DelegateHandler.AsyncInvoke( mDeviceGoneHandler, EventArgs.Empty );
        }

        /// <summary>
        /// processing the device deselected event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnDeviceDeselected( object sender, TickCountEventArgs args )
        {
            logger.Log(TraceLevel.Info, "OnDeviceDeselected");
            DelegateHandler.AsyncInvoke( mDeviceGoneHandler, EventArgs.Empty );
        }

        /// <summary>
        /// One trailing zero byte is stripped first. The text is then decoded one of three ways: as
        /// hex-text UCS2 keeping only the low byte of each code unit, as plain ASCII, or through
        /// Utilities.DecodeGSM2ASCII.
        /// </summary>
        private String ConvertByteArrayToString( Byte[] byteArray, Byte receivedCbsDcs )
        {
            String resultStr = String.Empty;
            int iLength = byteArray.GetLength( 0 );

            // Remove final NullHexZero
            if ( iLength > 0 && byteArray[iLength - 1] == (byte)0 )
                iLength--;

            // For example, the single byte {0} shrinks to length 0 and returns an empty string.
            if ( iLength == 0 )
                return resultStr;

            Byte[] NewByteArray = new Byte[iLength];
            Boolean bAscii = true;
            Boolean bUcs2 = false;

            int ucs2Counter = 0, nonAscii = 0, asciiCounter = 0;
            for ( int p = 0; p < iLength; p++ )
            {
                NewByteArray[p] = byteArray[p];
                // Bytes of 127 and above count as non-ASCII. If 3 of 5 bytes are non-ASCII, the
                // GSM decoder is used.
                if ( NewByteArray[p] >= (byte)127 )
                    nonAscii++;
                else
                    asciiCounter++;

                if ( p > 0 )
                {
                    // This counts adjacent pairs of '0' characters (byte 48). Overlapping pairs
                    // count separately, so "0000" yields 3.
                    if ( NewByteArray[p] == (byte)48 && NewByteArray[p - 1] == (byte)48 )
                        ucs2Counter++;
                }
            }

            // When the counts tie, bAscii stays true and the ASCII path is used.
            if ( nonAscii > asciiCounter )
                bAscii = false;

            // UCS2 needs all three conditions. For example, "00480069" is 8 bytes long, a multiple
            // of 4, and has 2 '00' pairs (8 / 4 = 2 needed), so with CbsDcs 72 it is decoded as
            // hex.
            if ( ucs2Counter >= NewByteArray.Length / 4 && NewByteArray.Length % 4 == 0 && receivedCbsDcs == (byte)72 )
                bUcs2 = true;

            if ( bUcs2 )
            {
                byte[] outputBytes = new byte[iLength / 4];
                byte dummyValue1;
                byte dummyValue2;
                byte dummyValue3;
                int xxx = 0;
                // Each group of four hex characters yields one byte built from its last two
                // digits; the first two are dropped. "0048" gives 4 and 8, so 0x48 ('H'), and
                // "0069" gives 0x69 ('i'), making "Hi".
                for ( int i = 0; i < NewByteArray.Length; i += 4 )
                {
                    dummyValue1 = GetValue( NewByteArray[i + 2] );
                    dummyValue2 = GetValue( NewByteArray[i + 3] );
                    dummyValue3 = (byte)( ( dummyValue1 << 4 ) | dummyValue2 );
                    outputBytes[xxx] = dummyValue3;
                    xxx++;
                }
                ASCIIEncoding asc2 = new ASCIIEncoding();
                // ASCII decoding turns any resulting byte above 127 into '?'.
                resultStr = asc2.GetString( outputBytes );
                return resultStr;
            }
            else
                if ( bAscii )
                {
                    ASCIIEncoding asc = new ASCIIEncoding();
                    resultStr = asc.GetString( NewByteArray );
                }
                else
                    resultStr = Utilities.DecodeGSM2ASCII( NewByteArray );

            return resultStr;
        }

        /// <summary>
        /// Converts a hex digit character to its value from 0 to 15. Any other byte comes back
        /// unchanged, and the byte cast then keeps only the low eight bits of the combined value.
        /// </summary>
        private byte GetValue( byte x )
        {
            // Get Values from '0' to '9'
            byte tmp = 48;
            if ( x >= tmp && x <= ( tmp + 9 ) )
                return (byte)( x - tmp );

            // Get Values from 'A' to 'F'
            tmp = 65;
            if ( x >= tmp && x <= ( tmp + 5 ) )
                return (byte)( x - tmp + 10 );

            // Get Values from 'a' to 'f'
            tmp = 97;
            if ( x >= tmp && x <= ( tmp + 5 ) )
                return (byte)( x - tmp + 10 );
            return x;
        }
    }
}
