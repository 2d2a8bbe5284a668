/*
 * Holds one WLAN interface with its speed and connection flag. Exists reports whether an interface
 * is set, and UniqueId and Index read through Value, so they need Exists to be true.
 */
using System;

namespace Galrotro.Core.Internals.WlanManager
{
    internal class WlanInterfaceInfo
    {
        internal WlanInterface Value { get; set; }
        internal long Speed { get; set; }
        internal bool Connected { get; set; }

        internal bool Exists { get { return (Value != null); } }
        internal Guid UniqueId { get { return Value.UniqueId; } }
        internal long Index { get { return Value.Index; } }

        internal WlanInterfaceInfo()
        {
            Value = null;
            Speed = 0;
            Connected = false;
        }
    }
}
