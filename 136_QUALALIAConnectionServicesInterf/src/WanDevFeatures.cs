/*
 * Indexes device features from 0 to 19. MaxFeatures is 20, one past MiscFeatures, which equals the
 * number of feature indexes, so it serves as a count rather than as a feature.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum WanDevFeatures
    {
        MaxFeatures = 20,
        MiscFeatures = 19,
        OmaHfaAutoActivation = 18,
        NoAteIfPinLocked = 17,
        ResponseFormat = 16,
        LimitedStandard = 15,
        SupportF1 = 14,
        DisablePlmnLockQuery = 13,
        RimProbe = 12,
        PolledIo = 11,
        PinLock = 10,
        CardType = 9,
        SupportedServiceType = 8,
        SplitSmsRequest = 7,
        HoldServiceWhenUnknown = 6,
        SePbExtensionSupported = 5,
        FullUcsEncoding = 4,
        SupportsCscs = 3,
        CommType = 2,
        SmsMems = 1,
        PhonebookMems = 0,
    }
}
