/*
 * Numbers the mass storage models from zero. First and Last bound the models, so All and None lie
 * outside that range.
 */
namespace QUALALIA.ConnectionServices
{
    #region MassStorageModel

    internal enum MassStorageModel
    {        
        First = WelterexMC950D,
        WelterexMC950D = 0,
        GalvorioDevices,
        ZteDevices,
        OptionZCDFlashback,
        Last = OptionZCDFlashback,
        All,
        None,
    }

    #endregion MassStorageModel
}
