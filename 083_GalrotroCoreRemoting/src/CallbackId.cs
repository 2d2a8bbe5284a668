/*
 * Records one registered callback (its id, caller name, handler and IPC client channel) with a
 * liveness probe and a diagnostic text form.
 */
using System;
using System.Runtime.Remoting.Channels.Ipc;

namespace Galrotro.Core.Remoting
{
    public class CallbackId
    {
        public CallbackId() { }
        public CallbackId(Guid id, string caller)
        {
            this.ID = id;
            this.Caller = caller;
        }
        public Guid ID { get; set; }
        public string Caller { get; set; }
        public Galrotro.Platform.CallbackHandler CBH { get; set; }
        public System.Runtime.Remoting.Channels.Ipc.IpcClientChannel ClientChannel { get; set; }
        /// <summary>
        /// True only if looking up the channel and calling the handler's ToString both complete
        /// without throwing; a null ClientChannel or CBH throws and yields false, and the
        /// GetChannel result itself is not checked.
        /// </summary>
        public bool IpcChannelStatus
        {
            get
            {
                try
                {
                    System.Runtime.Remoting.Channels.ChannelServices.GetChannel(this.ClientChannel.ChannelName);
                    this.CBH.ToString();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public override string ToString()
        {
            // Kept when no channel is set, giving e.g. "<id> <caller> No CallbackHandler
            // Channel=*null*".
            string channel = " Channel=*null*";
            if (this.ClientChannel != null)
            {
                channel = " Channel=" + this.ClientChannel.ChannelName;
            }
            // If the handler's ToString throws, the catch keeps id, caller and channel and appends
            // the exception message instead.
            try
            {
                return this.ID.ToString() + " " + this.Caller + " " + ((this.CBH == null) ? "No CallbackHandler" : this.CBH.ToString()) + channel;
            }
            catch (Exception ex)
            {
                return this.ID.ToString() + " " + this.Caller + " " + channel + ": " + ex.Message;
            }
        }
    }
}
