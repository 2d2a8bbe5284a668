/*
 * Imports the Windows Shell Folder COM interface, exposing its item list and copying an item into
 * the folder, bound by dispatch IDs.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Shell32
{
    [Guid("BBCBDE60-C3FF-11CE-8350-444553540000")]
    [DefaultMember("Title")]
    [ComImport]
    public interface Folder
    {
        [DispId(1610743812)]
        [return: MarshalAs(UnmanagedType.Interface)]
        FolderItems Items();

        [DispId(1610743816)]
        void CopyHere([In][MarshalAs(UnmanagedType.Struct)]object vItem, [Optional][In][MarshalAs(UnmanagedType.Struct)]object vOptions);
    }

    
}
