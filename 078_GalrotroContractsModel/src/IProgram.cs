/*
 * Extends the button contract with a path and arguments, a unique identifier, a program type,
 * display flags, a settable thumbnail and a set of integration options.
 */
using System;
using System.Drawing;
using Galrotro.Data;

namespace Galrotro.Contracts.Model
{
    public interface IProgram: IPrepayButton
    {
        #region Properties
        string Path {get; }
        string Arguments { get; }
        bool ShowAsShortcut { get; }
        IntegrationOptions Options { get; }
        bool IsOpCo { get; }
        Guid UniqueId { get; }
        Galrotro.Base.Contracts.L0ApplicationType ProgramType { get;}
        Image Thumbnail { get; set; }
        bool ShowAsShortcutEnabled { get; }
        bool HasToolTip { get; }
        bool IsVisible { get; }
        #endregion	
    }

    /// <summary>
    /// Each option is its own bit so options combine: Reminder | AutoMinimize gives 5, and None (0)
    /// means no option is set.
    /// </summary>
    [Flags]	
    public enum IntegrationOptions
    {
        None = 0,
        Reminder = 1,
        AutoStart = 2,
        AutoMinimize = 4
    }
}
