/*
 * Carries one pending connection decision to its listeners: the notification type, a numeric id,
 * the switching behaviour mode, the prompt reason and three connection lists (to add, to drop,
 * already up). All values are fixed in the constructor and exposed through read-only properties,
 * and ToString flattens them into one log line.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Galrotro.Core.Contracts;
using Galrotro.Base;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Action Notification Event Args
    /// </summary>
    [CLSCompliant(false)]
    public class ActionDecisionRequestEventArgs : EventArgs
    {
        /// <summary>
        /// Fields are set only in the constructor. The lists are held by reference, so any later
        /// change the caller makes to them shows through the properties.
        /// </summary>
        private AbcNotificationType type;
        private int id;
        private Galrotro.Data.SwitchingBehaviourMode mode;
        /// <summary>
        /// PromptReason is a flags enum, so one value may combine reasons. For example,
        /// SwitchToRoaming | SwitchFromVpn is 9 and prints as both names.
        /// </summary>
        private PromptReason reason;
        private List<IConnection> toBeEstablished;
        private List<IConnection> toBeDisestablished;
        private List<IConnection> established;

        /// <summary>
        /// Create the new evetargs
        /// </summary>
        public ActionDecisionRequestEventArgs(AbcNotificationType type, int id, Galrotro.Data.SwitchingBehaviourMode mode, PromptReason reason, List<IConnection> toBeEstablished, List<IConnection> toBeDisestablished, List<IConnection> established)
        {
            this.type  = type;
            this.id = id;
            this.mode = mode;
            this.reason = reason;
            this.toBeEstablished = toBeEstablished;
            this.toBeDisestablished = toBeDisestablished;
            this.established = established;
        }

        /// <summary>
        /// Represents AbcNotificationType
        /// </summary>
        public AbcNotificationType Type
        {
            get { return type; }
        }

        /// <summary>
        /// Passed through unchanged from the constructor; nothing in this class checks or generates
        /// it.
        /// </summary>
        public int Id
        {
            get { return id; }
        }
        
        public Galrotro.Data.SwitchingBehaviourMode Mode
        {
            get { return mode; }
        }

        public PromptReason Reason
        {
            get { return reason; }
        }

        public List<IConnection> ToBeEstablished
        {
            get { return toBeEstablished; }
        }
        public List<IConnection> ToBeDisestablished
        {
            get { return toBeDisestablished; }
        }
        public List<IConnection> Established
        {
            get { return established; }
        }

        /// <summary>
        /// Convert to a string
        /// </summary>
        public override string ToString() 
        {
            // Each list is written under its label as name and type per connection, in list order.
            // An empty list leaves just the label.
            try
            {
                StringBuilder stringbuilder = new StringBuilder();
                stringbuilder.Append("ActionDecisionRequestEventArgs: ");
                stringbuilder.Append("Type=" + type + ";Id=" + id + ";Mode=" + mode + ";;Reason=" + reason + ";");
                stringbuilder.Append(" ToBeEstablished:");
                foreach (IConnection ic in toBeEstablished)
                    stringbuilder.Append("  " + ic.Name + " (" + ic.Type + ")");
                stringbuilder.Append(" ToBeDisestablished:");
                foreach (IConnection ic in toBeDisestablished)
                    stringbuilder.Append("  " + ic.Name + " (" + ic.Type + ")");
                stringbuilder.Append(" Established:");
                foreach (IConnection ic in established)
                    stringbuilder.Append("  " + ic.Name + " (" + ic.Type + ")");
                return stringbuilder.ToString();
            }
            catch (Exception exception)
            {
                // A null list or connection throws inside the loops. The text then holds the
                // prefix and the full exception instead of the partial string, so the call returns
                // a string rather than throwing.
                return "ActionDecisionRequestEventArgs: " + exception.ToString();
            };
        }
    }
}
