/*
 * Holds plain data for dial-up (RAS) entries, credentials, connection statistics, open connections
 * and the entry dialog, each behind a contract interface. Setters are internal, so only code in
 * this assembly fills these objects and callers outside it see them read-only. DialupEntry keeps
 * one static set of entry values shared by the whole process.
 */
using System;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Internals.RasDeviceAccess {
    /// <summary>
    /// Being a struct, this profile is copied on every assignment or return, so changing one copy
    /// leaves the others as they were.
    /// </summary>
    internal struct RasEntryProfile : IL1RasEntryProfile {
        public string EntryName { get; internal set; }
        public string DeviceName { get; internal set; }
        public bool AutoVpn { get; internal set; }
        public bool DefaultEntry { get; internal set; }
        public bool LockedEntry { get; internal set; }
        public string EntryPrefix { get; internal set; }

    }// End - struct RasEntryProfile

    internal class RasCredentials : IWin32Rascredentials {
        public Win32Rascm Mask { get; internal set; }
        public string UserName { get; internal set; }
        public string Password { get; internal set; }
        public string Domain { get; internal set; }

    }// End - class RasCredentials			

    /// <summary>
    /// A structure used by the statistical operations of RASAPI32.dll.
    /// </summary>
    internal struct RasConnectionData : IL1RasConnectionData {
        public int Duration { get; internal set; }
        public int UploadSpeed { get; internal set; }
        public int DownloadSpeed { get; internal set; }
        public int DataTransfer { get; internal set; }
    }// End - struct RasConnectionData

    internal class RasConnection : IWin32Rasconn {
        public IntPtr Handle { get; internal set; }
        public string EntryName { get; internal set; }

        internal RasConnection() { }
        /// <summary>
        /// Copies the handle and name from another connection, so both objects refer to the same
        /// connection handle; a null argument throws NullReferenceException.
        /// </summary>
        internal RasConnection(IWin32Rasconn oldConnection) {
            Handle = oldConnection.Handle;
            EntryName = oldConnection.EntryName;
        }

    }// End - class RasConnection		

    /// <summary>
    /// These static properties have no locking, so all callers share and overwrite the same entry,
    /// prefix and name.
    /// </summary>
    internal static class DialupEntry {
        internal static IWin32Rasentry RasEntry { get; set; }
        internal static string Prefix { get; set; }
        internal static string EntryName { get; set; }
    }

    internal class RasEntryDlg : IWin32Rasentrydlg {
        public Win32Rasedflag Flags { get; internal set; }
        public string Entry { get; internal set; }

    }// End - class RasEntryDlg
}
