/*
 * Declares program integration options, program actions and the handler that manages programs and
 * shortcuts. The handler creates programs from paths, sets options and indexes, filters shortcuts
 * by destination and application type, applies add or remove actions to the user profile, swaps
 * and looks up programs, and raises UpdateProgramList.
 */
using System;
using System.Collections.Generic;
using Galrotro.Platform;
using Galrotro.Base.Contracts;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Only bits 1, 2 and 4 exist, and each alias group renames those same bits, so Reminder,
    /// CheckConnected, NotifyIcon and Trace are all 1, and AutoStart | AutoMinimize is 6.
    /// </summary>
    [Flags]
    public enum IntegrationOptions
    {
        None = 0,
        Reminder = 1,
        AutoStart = 2,
        AutoMinimize = 4,

        // Names the core uses
        CheckConnected = Reminder,
        Locked = AutoStart,
        Minimize = AutoMinimize,

        // Names the GUI views use
        NoIntegration = None,
        NotifyIcon = Reminder,
        MinimizeStart = AutoMinimize,

        // Names the shortcut model (057) uses
        Trace = Reminder,
        ServiceManager = AutoStart,
        MobileBroadbandConnection = AutoMinimize,
    }

    /// <summary>
    /// Serializable lets values of this enum take part in binary serialization; Delete is the same
    /// value as Remove, 2.
    /// </summary>
    [Serializable]
    public enum L2QualaliaProgramAction
    {
        None = 0,
        Add = 1,
        Remove = 2,

        // Names the shortcut model (057) uses
        Delete = Remove,
    }

    public interface IQualaliaProgramsHandler
    {
        event Action UpdateProgramList;

        void InvokeStartProgram(IProgram program);

        void InvokeUpdateProgramList();

        IProgram CreateProgram(string path);

        void SetIntegrationOption(IProgram program, IntegrationOptions options, IntegrationOptions isOption);

        void SetProgramIndex(IProgram program, int newIndex);

        /// <summary>
        /// Because of params, callers may pass zero or more application types; when they pass none,
        /// requestedTypes is an empty array.
        /// </summary>
        IList<IProgram> GetShortcuts(L0Destination destination, params L0ApplicationType[] requestedTypes);

        IProgram GetFirstShortcutMatchingExactDestination(L0Destination destination, L0ApplicationType requestedType);

        void UpdateUserProfile(IProgram program, L2QualaliaProgramAction action);

        void SwapProgram(IProgram program, IProgram replaceProgram);

        IProgram GetProgram(L0Destination createIn, L0ApplicationType programType, Guid uniqueId);
    }
} // Galrotro.Core.Contracts
