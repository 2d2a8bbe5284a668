/*
 * Holds plain data for dial-up remote access: entry profiles, credentials, entry-dialog settings,
 * phone-book entries and open connections. The setters are internal, so only this assembly fills
 * the objects in and outside code reads them. DialupEntry keeps a single current entry, prefix and
 * name in static fields that every caller in the process shares. RasEntry and RasConnection can
 * either start empty or copy their values from any object that implements their interface.
 */
using System;
using System.Net.NetworkInformation;
using Galrotro.Base.Contracts;

namespace Galrotro.ConnectionManagement
{
    /// <summary>
    /// This is a struct, so assigning or passing it copies all six values; a change made to a copy
    /// never reaches the original.
    /// </summary>
    public struct RasEntryProfile
    {
        public string EntryName { get; internal set; }
        public string DeviceName { get; internal set; }
        public bool AutoVpn { get; internal set; }
        public bool DefaultEntry { get; internal set; }
        public bool LockedEntry { get; internal set; }
        public string EntryPrefix { get; internal set; }
    }

    internal class RasCredentials : IWin32Rascredentials
    {
        public Win32Rascm Mask { get; internal set; }
        public string UserName { get; internal set; }
        public string Password { get; internal set; }
        public string Domain { get; internal set; }
    }

    /// <summary>
    /// There is one entry, prefix and name for the whole process, and setting one does not touch
    /// the others. A caller that replaces the entry must also set the name and prefix itself if
    /// they should match.
    /// </summary>
    public static class DialupEntry
    {
        
        private static IWin32Rasentry rasEntry;
        private static string prefix;
        private static string entryName;

        public static IWin32Rasentry RasEntry
        {
            get { return rasEntry; }
            internal set { rasEntry = value; }
        }
        public static string Prefix
        {
            get { return prefix; }
            internal set { prefix = value; }
        }
        public static string EntryName
        {
            get { return entryName; }
            internal set { entryName = value; }
        }


    }

    internal class RasEntryDlg : IWin32Rasentrydlg
    {
        public Win32Rasedflag Flags { get; internal set; }
        public string Entry { get; internal set; }


    }

    internal class RasEntry : IWin32Rasentry
    {
        public Win32Raseo Options { get; internal set; }
        public int CountryId { get; internal set; }
        public int CountryCode { get; internal set; }
        public string AreaCode { get; internal set; }
        public string LocalPhoneNumber { get; internal set; }
        public Win32Rasnp NetProtocols { get; internal set; }
        public Win32Rasfp FramingProtocol { get; internal set; }
        public Win32Rasdt DeviceType { get; internal set; }
        public string DeviceName { get; internal set; }
        public Win32Raset Type { get; internal set; }

        /// <summary>
        /// A new entry starts as an internet-type entry on a modem with multilink framing. Every
        /// other member stays at its default (zero, or null for strings) until it is set.
        /// </summary>
        internal RasEntry()
        {
            FramingProtocol = Win32Rasfp.Multilink;
            DeviceType = Win32Rasdt.Modem;
            Type = Win32Raset.Internet;
        }

        /// <summary>
        /// Copies each member from the given entry one at a time. A null argument throws a
        /// NullReferenceException at the first read.
        /// </summary>
        internal RasEntry(IWin32Rasentry oldEntry)
        {
            Options = oldEntry.Options;
            CountryId = oldEntry.CountryId;
            CountryCode = oldEntry.CountryCode;
            AreaCode = oldEntry.AreaCode;
            LocalPhoneNumber = oldEntry.LocalPhoneNumber;
            NetProtocols = oldEntry.NetProtocols;
            FramingProtocol = oldEntry.FramingProtocol;
            DeviceType = oldEntry.DeviceType;
            DeviceName = oldEntry.DeviceName;
            Type = oldEntry.Type;
        }
    }

    internal class RasConnection : IWin32Rasconn
    {
        public IntPtr Handle { get; internal set; }
        public string EntryName { get; internal set; }

		/// <summary>
		/// Handle stays IntPtr.Zero and EntryName stays null until they are assigned.
		/// </summary>
		internal RasConnection()
		{

		}

		/// <summary>
		/// The copy holds the same handle value as the source, so both objects refer to one
		/// connection rather than a new one.
		/// </summary>
		internal RasConnection(IWin32Rasconn oldConnection)
		{
			Handle = oldConnection.Handle;
			EntryName = oldConnection.EntryName;
		}
    }
}
