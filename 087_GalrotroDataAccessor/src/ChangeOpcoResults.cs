namespace Galrotro.DataAccessor
{
    using System;

    /// <summary>
    /// Values are not distinct bits, so combining them with | gives values that match no single
    /// member.
    /// </summary>
    [Flags]
    public enum ChangeOpcoResults
    {
        OK = 0x0001,
        OpcoFileNotFound = 0x3E8,
        OpcoNotDefined = 0x7D0,

        // Names the core uses
        Success = OK,

        // Names the application host uses
        Ok = OK,
    }
}
