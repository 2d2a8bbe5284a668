using System;

namespace Galrotro.Data
{
    [Serializable]
    public enum TFU
    {
        /// <summary>
        /// Zero, so a default or unset value reads as Unknown.
        /// </summary>
        Unknown = 0,
        False = 1,
        True = 2,
        Hard = True,

        // Names the core and the GUI use: the UltraCard state, the anchor point check and the usage prevention switch
        No = Unknown,
        None = Unknown,
        Fault = Unknown,
        Slave = False,
        Failed = False,
        Off = False,
        _off = Unknown, // no prevention switch is offered
        Master = True,
        Success = True,
        On = True,

        // Names the GUI views use
        ProfileDefault = False,

        // Names the application host uses
        U = Unknown,
        Enabled = True,

        // Names the GUI models (006, 028, 047) use (n: check not finished, u: not available, o: available)
        n = Unknown,
        u = False,
        o = True,
    }
}
