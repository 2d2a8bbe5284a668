using System;

namespace Galrotro.Base.Contracts {

    /// <summary>
    /// This ENUM explains the mode in which the conflicting VPN is going to work.
    /// </summary>
    [Flags]
    public enum ConflictingAppsMode {
        /// <summary>
        /// Each member is a distinct power of two, so modes can be combined and tested bitwise.
        /// </summary>
        ManualForFirstRun = 1,  //0001
        SilentAndPrompt = 2,    //0010
        SilentAndPromptOnce = 4,
        SilentAndAutomatic = 8, //1000

        /// <summary>
        /// Adding a member needs the next unused power of two, here 16384.
        /// </summary>
        SilentAndAutomaticOnce = 16,
        Automatic = 32,         //1'0'0000
        Manual = 64,            //10'00'0000
        ManualWLANOnly = 128,
        ManualWWANOnly = 256,
        DisabledCannotBeEnabled = 512,
        DisabledCanBeEnabled = 1024,
        Enabled = 2048,
        Canceled = 4096,
        Testing = 8192,
    }
}
