/*
 * Describes a program by its unique GUID, connectivity reminder, start mode and application type.
 */
using System;

namespace Galrotro.Base.Contracts
{
    public interface IQualaliaProgram
    {
        Guid UniqueId { get; }
        L0Reminder ConnectivityReminder { get; }
        L0StartModus Mode { get; }
        L0ApplicationType ProgramType { get; }
    }
}
