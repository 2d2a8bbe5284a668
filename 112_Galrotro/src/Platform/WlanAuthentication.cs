/*
 * Names the WLAN authentication kinds: none, or WISPr.
 */
using System;
using System.Runtime.InteropServices;

namespace Galrotro.Platform
{
    [Serializable, ComVisible(false)]
    public enum WlanAuthentication
    {
        None = 0,
        WISPr = 1
    }
}
