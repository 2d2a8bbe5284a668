// Stand-in for the Microsoft Outlook interop assembly (Microsoft.Office.Interop.Outlook), which
// NuGet does not serve: declarations only of the COM types and members that 117's
// OutlookConnector calls, with the Outlook type library's Guids (the Application CLSID as the
// connector gives it) and DispIds, called late-bound through IDispatch. Under Mono COM activation
// (Marshal.GetTypeFromCLSID) throws; the connector traces that and rethrows, as when Outlook is
// not installed.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Outlook's default folders; only the contacts folder is read.
    /// </summary>
    public enum OlDefaultFolders
    {
        /// <summary> The default contacts folder. </summary>
        olFolderContacts = 10,
    }

    /// <summary>
    /// COM import of Outlook's application object (_Application); created through
    /// <see cref="ApplicationClass"/>.
    /// </summary>
    [Guid("00063001-0000-0000-C000-000000000046")]
    [CoClass(typeof(ApplicationClass))]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    public interface Application
    {
        /// <summary> The MAPI session of the current profile. </summary>
        [DispId(61451)]
        NameSpace Session { [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    /// <summary>
    /// COM class of Outlook's application object (CLSID Outlook.Application).
    /// </summary>
    [Guid("0006F03A-0000-0000-C000-000000000046")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport]
    public class ApplicationClass
    {
    }

    /// <summary>
    /// COM import of a MAPI session (_NameSpace).
    /// </summary>
    [Guid("00063002-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    public interface NameSpace
    {
        /// <summary> Returns the default folder of the given type. </summary>
        [DispId(8459)]
        [return: MarshalAs(UnmanagedType.Interface)]
        MAPIFolder GetDefaultFolder([In] OlDefaultFolders FolderType);
    }

    /// <summary>
    /// COM import of a MAPI folder.
    /// </summary>
    [Guid("00063006-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    public interface MAPIFolder
    {
        /// <summary> The items of the folder. </summary>
        [DispId(12544)]
        Items Items { [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    /// <summary>
    /// COM import of a folder's item collection (_Items); indexes start at 1.
    /// </summary>
    [Guid("00063041-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    public interface Items
    {
        /// <summary> Number of items. </summary>
        [DispId(80)]
        int Count { get; }

        /// <summary> The item at a 1-based index. </summary>
        [DispId(81)]
        object this[[In][MarshalAs(UnmanagedType.Struct)] object Index] { [return: MarshalAs(UnmanagedType.IDispatch)] get; }
    }

    /// <summary>
    /// COM import of a contact item (_ContactItem).
    /// </summary>
    [Guid("00063021-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    public interface ContactItem
    {
        /// <summary> First name. </summary>
        [DispId(14854)]
        string FirstName { [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary> Last name. </summary>
        [DispId(14865)]
        string LastName { [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary> Mobile telephone number. </summary>
        [DispId(14876)]
        string MobileTelephoneNumber { [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
}
