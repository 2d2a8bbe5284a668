/*
 * Announces connection changes that are under way, with the notification type and lists of
 * connections being brought up, being taken down and already established. Values are fixed by the
 * constructor, and ToString renders them for logging.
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
    public class ActionNotificationEventArgs : EventArgs
    {
        private AbcNotificationType type;
        /// <summary>
        /// The lists are kept by reference, not copied.
        /// </summary>
        private List<IConnection> beingEstablished;
        private List<IConnection> beingDisestablished;
        /// <summary>
        /// No property exposes this list; only ToString reads it.
        /// </summary>
        private List<IConnection> established;

        /// <summary>
        /// Build the argument object
        /// </summary>
        public ActionNotificationEventArgs(AbcNotificationType type, List<IConnection> beingEstablished, List<IConnection> beingDisestablished, List<IConnection> established)
        {
            this.type               = type;
            this.beingEstablished   = beingEstablished;  // To be established
            this.beingDisestablished = beingDisestablished;  // To be disestablished
            this.established        = established;   // Already established
        }

        public AbcNotificationType Type
        {
            get { return type; }
        }
        public List<IConnection> BeingEstablished
        {
            get { return beingEstablished; }
        }
        public List<IConnection> BeingDisestablished
        {
            get { return beingDisestablished; }
        }

        /// <summary>
        /// Uses the same layout as ActionDecisionRequestEventArgs: each connection is written as
        /// name and type under its list label.
        /// </summary>
        public override string ToString()
        {
            try
            {
                StringBuilder stringbuilder = new StringBuilder();
                stringbuilder.Append("ActionNotificationEventArgs: ");
                stringbuilder.Append("Type=" + type + ";");
                stringbuilder.Append(" BeingEstablished:");
                foreach (IConnection ic in beingEstablished)
                    stringbuilder.Append("  " + ic.Name + " (" + ic.Type + ")");
                stringbuilder.Append(" BeingDisestablished:");
                foreach (IConnection ic in beingDisestablished)
                    stringbuilder.Append("  " + ic.Name + " (" + ic.Type + ")");
                stringbuilder.Append(" Established:");
                foreach (IConnection ic in established)
                    stringbuilder.Append("  " + ic.Name + " (" + ic.Type + ")");
                return stringbuilder.ToString();
            }
            catch (Exception exception)
            {
                // A null list or connection makes a loop throw. Only the exception message is
                // returned after the prefix, without the stack trace, unlike
                // ActionDecisionRequestEventArgs.
                return "ActionNotificationEventArgs: " + exception.Message.ToString();
            };
        }
    }
}
