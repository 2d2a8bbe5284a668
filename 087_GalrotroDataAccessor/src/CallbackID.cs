/*
 * Holds a callback registration: an ID and caller string, with a CallbackHandler and an IPC client
 * channel attached afterwards through setters. IpcChannelStatus probes both the channel and the
 * handler and reports false if either access throws, while ToString builds a diagnostic line that
 * still works when the handler is missing or fails.
 */
using System;
using System.Runtime.Remoting.Channels.Ipc;
using Galrotro.Platform;

namespace Galrotro.DataAccessor
{
    public class CallbackID
    {
        public CallbackID()
        {
        }

        public CallbackID(System.Guid id, string caller)
        {
            ID = id;
            Caller = caller;
        }

        public Guid ID { get; set; }
        public string Caller { get; set; }

        public CallbackHandler CBH { get; set; }

        public IpcClientChannel ClientChannel { get; set; }

        public bool IpcChannelStatus
        {
            get
            {
                try
                {
                    // A null ClientChannel throws here, so a channel that was never set reads as
                    // false.
                    System.Runtime.Remoting.Channels.ChannelServices.GetChannel(ClientChannel.ChannelName);
                    // A null CBH also throws, so a missing handler reports false too.
                    CBH.ToString();
                    return true;
                }
                catch (Exception)
                {
                    //if the channel is broken, the access to CBH will throw an exception
                    return false;
                }
            }
        }

        public override string ToString()
        {
            string sChan = " Channel=*null*";
            if (ClientChannel != null) 
            {
                 sChan = " Channel=" + ClientChannel.ChannelName;
            }
            
            string s;
            try
            {
                // With no handler and no channel this yields e.g. "<guid> caller No
                // CallbackHandler Channel=*null*".
                if (CBH == null)
                    s = ID.ToString() + " " + Caller + " No CallbackHandler" + sChan;
                else
                    s = ID.ToString() + " " + Caller + " " + CBH.ToString() + sChan;
                    
            }
            catch (Exception ex)
            {
                // Used when the handler's own ToString throws; the exception message is appended
                // so the failure shows in the returned text.
                s = ID.ToString() + " " + Caller + " " + sChan + ": " + ex.Message;
            }
            return s;
        }
    }
}
