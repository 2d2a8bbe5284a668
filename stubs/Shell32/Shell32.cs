// Stand-in for the Windows Shell32 COM type library (Microsoft Shell Controls And Automation),
// declarations only: the interfaces, coclass and enum that the callers use, with the type
// library's Guids and DispIds, in the style of 066's Folder. Under Mono the caller (087's
// Shell32WlanHandler) takes ShellClass as not registered before activating it (see README's
// "Mends for Mono"), logs that and goes on as it does on any COM error.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Shell32
{
    /// <summary>
    /// COM import of the shell's automation object (IShellDispatch6); created through
    /// <see cref="ShellClass"/>.
    /// </summary>
    [Guid("286E6F1B-7113-4355-9562-96B7E9D64C54")]
    [CoClass(typeof(ShellClass))]
    [ComImport]
    public interface Shell
    {
        [DispId(1610743810)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Folder NameSpace([In][MarshalAs(UnmanagedType.Struct)]object vDir);
    }

    /// <summary>
    /// COM class of the shell's automation object (CLSID_Shell).
    /// </summary>
    [Guid("13709620-C279-11CE-A49E-444553540000")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport]
    public class ShellClass : Shell
    {
        [DispId(1610743810)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern Folder NameSpace([In][MarshalAs(UnmanagedType.Struct)]object vDir);
    }

    /// <summary>
    /// COM import of the items of a shell folder; enumerable as <see cref="FolderItem"/>.
    /// </summary>
    [Guid("744129E0-CBE5-11CE-8350-444553540000")]
    [ComImport]
    public interface FolderItems : IEnumerable
    {
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }

    /// <summary>
    /// COM import of one item of a shell folder.
    /// </summary>
    [Guid("FAC32C80-CBE4-11CE-8350-444553540000")]
    [DefaultMember("Name")]
    [ComImport]
    public interface FolderItem
    {
        [DispId(0)]
        string Name { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(1610743812)]
        string Path { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(1610743814)]
        object GetFolder { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [DispId(1610743823)]
        [return: MarshalAs(UnmanagedType.Interface)]
        FolderItemVerbs Verbs();
    }

    /// <summary>
    /// COM import of the verbs of a shell item; enumerable as <see cref="FolderItemVerb"/>.
    /// </summary>
    [Guid("1F8352C0-50B0-11CF-960C-0080C7F4EE85")]
    [ComImport]
    public interface FolderItemVerbs : IEnumerable
    {
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }

    /// <summary>
    /// COM import of one verb of a shell item.
    /// </summary>
    [Guid("08EC3E00-50B0-11CF-960C-0080C7F4EE85")]
    [DefaultMember("Name")]
    [ComImport]
    public interface FolderItemVerb
    {
        [DispId(0)]
        string Name { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(1610743811)]
        void DoIt();
    }

    /// <summary>
    /// Special folders of the shell, as <see cref="Shell.NameSpace"/> takes them.
    /// </summary>
    public enum ShellSpecialFolderConstants
    {
        ssfCONTROLS = 3,
    }
}
