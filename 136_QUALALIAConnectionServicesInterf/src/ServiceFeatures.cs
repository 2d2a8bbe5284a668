/*
 * Flags for supported network modes. Most are single bits, but LteUmtsGsm is 768, the OR of
 * LteOnly (512) and WimaxOnly (256), so HasFlag(LteOnly) is also true for it.
 */
using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    [Flags]
    public enum ServiceFeatures
    {
        CdmaLte = 4096,
        LteCdma = 2048,
        UmtsGsmLte = 1024,
        LteUmtsGsm = 768,
        LteOnly = 512,
        WimaxOnly = 256,
        EvdoOnly = 128,
        Cdma1xOnly = 64,
        CdmaOnly = 32,
        UmtsGsm = 16,
        GsmUmts = 8,
        UmtsOnly = 4,
        GsmOnly = 2,
        Default = 1,
        NotSupported = 0
    }
}
