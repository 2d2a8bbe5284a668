using Galrotro.Base.Contracts;
using System;
using System.Drawing;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Program or shortcut entry shown in the GUI; CreateIn, ProgramType and UniqueId together
    /// identify it, as GetProgram shows.
    /// </summary>
    public interface IProgram
    {
        /// <summary>
        /// service or main UI
        /// </summary>
        L0Destination CreateIn { get; }

        String Path { get; set; }

        /// <summary>
        /// only used for cmd line arguments
        /// </summary>
        string Arguments { get; set; }

        /// <summary>
        /// copy to / from shortcuts
        /// </summary>
        bool ShowAsShortcut { get; set; }

        /// <summary>
        /// communication between service and GUI (access to VM folder) does not work
        /// </summary>
        IntegrationOptions Options { get; }

        /// <summary>
        /// Read-only, set by the implementation.
        /// </summary>
        bool IsOpCo { get; }

        /// <summary>
        /// program as .exe, .dll or Ussd
        /// </summary>
        L0ApplicationType ProgramType { get; }

        /// <summary>
        /// ShowAsShortcutEnabled controls whether ShowAsShortcut may be changed.
        /// </summary>
        bool ShowAsShortcutEnabled { get; set; }

        bool HasToolTip { get; }

        /// <summary>
        /// invisible to the GUI
        /// </summary>
        bool IsVisible { get; }

        bool IsShortcutVisible { get; }

        string ProgramName { get; }

        string Name { get; set; }

        string Tooltip { get; set; }

        /// <summary>
        /// Image is read-only; the low and high resolution images can be set separately.
        /// </summary>
        Image Image { get; }

        string TooltipTitle { get; set; }

        Image LowResolutionImage { get; set; }

        /// <summary>
        /// open USSD tool to run program
        /// </summary>
        bool UsesUssd { get; }

        Image HighResolutionImage { get; set; }

        /// <summary>
        /// With CreateIn and ProgramType, the key used by IQualaliaProgramsHandler.GetProgram.
        /// </summary>
        Guid UniqueId { get; }

        /// <summary>
        /// Works only with assemblies. Loads higher resolution images 
        /// if the icon resource contains it (see WriteAssemblyIcons in AssemblyIconUtilities)
        /// The resulting icon or file icon is returned in that case.
        /// </summary>
        Image GetImage(int size);
    }
} // Galrotro.Core.Contracts
