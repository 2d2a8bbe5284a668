namespace Galrotro.DeviceAccess.Jalnetia
{
    using System;

    /// <summary>
    /// contains values relating to connection changes
    /// </summary>
    [Flags]
    enum ConnectionHandlerChange
    {
        /// <summary>
        /// Distinct bits so both changes combine; value 3 means both changed.
        /// </summary>
        DataInformationChanged=1,StateInformationChanged=2
    }
}
