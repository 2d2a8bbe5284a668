using System;

namespace Galrotro.Core.Internals.MobileCore
{
    /// <summary>
    /// Each member is its own bit, so one value can carry several transitions at once. A new member
    /// needs the next unused power of two.
    /// </summary>
    [Flags]
    internal enum SdkAndDeviceCoreTransition
    {
        ToBeRemovedDevice = 0x0001,
        DeviceExists = 0x0002,
        DeviceStatus = 0x0004,
        DeviceIsActive = 0x0008,
        ToBeRemovedDeviceIsActiveFaked = 0x0010,
        // no transition
        Nothing = 0,
    }

    [Flags]
    internal enum NetworkAndConnectionCoreTransition
    {
        ToBeRemovedNetwork = 0x0001,
        NetworkExists = 0x0002,
        NetworkSignalStrength = 0x0004,
        ConnectionData = 0x0008,
        ConnectionState = 0x0010,
        ConnectionIsEstablished = 0x0020, // return wether connection is established or NOT
        ConnectionIsBeingEstablished = 0x0040,		// return wether connection is beeing established or NOT
        ConnectionIsBeingBroken = 0x0080,			// retunr wether connection is being broken or NOT
        ConnectionIsActive = 0x0100,				// return wether connection is set to active or NOT
        StartingQanIsAllowed = 0x0200,
    }

    /// <summary>
    /// Each flag is a separate bit, so PIN and PUK permissions can be set independently in one
    /// value.
    /// </summary>
    [Flags]
    internal enum SimCoreTransition
    {
        ToBeRemovedSim = 0x0001,
        Exists = 0x0002,
        Status = 0x0004,
        Accessible = 0x0008,
        ChangingPinIsAllowed = 0x0010,
        TogglingPinIsAllowed = 0x0020,
        EnteringPinIsAllowed = 0x0040,
        EnteringPukIsAllowed = 0x0080,
        // no transition
        None = 0,
    }
}
