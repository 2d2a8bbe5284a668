/*
 * Builds the list of mass-storage device handlers for a model selection, and on each Convert call
 * switches any present device to modem mode. AddDeviceDialog creates one converter per search and
 * calls Convert before each probe, so the handlers keep their cached state between passes of the
 * same search.
 */
namespace QUALALIA.ConnectionServices
{
    using System.Collections.Generic;
    using Galrotro.LogEngine;

    internal sealed class MassStorageConverter
    {
        private Logger LG = ObraTo.logger;

        private List<MassStorageDevice> massStDevs;

        /// <summary>
        /// All covers the integer range First to OptionZCDFlashback inclusive, and a single model
        /// gives a range of one. None leaves the list empty, so Convert returns false. Values in
        /// the range without a case add nothing.
        /// </summary>
        internal MassStorageConverter(MassStorageModel model)
        {
            this.massStDevs = new List<MassStorageDevice>();

            int from;
            int to;

            if (model == MassStorageModel.All)
            {
                from = (int)MassStorageModel.First;
                to = (int)MassStorageModel.OptionZCDFlashback;
            }
            else if (model == MassStorageModel.None)
            {
                return;
            }
            else
            {
                from = to = (int)model;
            }

            for (int i = from; i <= to; ++i)
            {
                MassStorageModel model2 = (MassStorageModel)i;
                switch (model2)
                {
                    case MassStorageModel.First:
                        this.massStDevs.Add(new WelterexMC950D());
                        break;
                    case MassStorageModel.GalvorioDevices:
                        this.massStDevs.Add(new GalvorioDevices());
                        break;
                    case MassStorageModel.ZteDevices:
                        this.massStDevs.Add(new ZteDevices());
                        break;
                    case MassStorageModel.OptionZCDFlashback:
                        this.massStDevs.Add(new OptionZCDFlashback());
                        break;
                }
            }
        }

        /// <summary>
        /// Returns true when at least one present device is a modem, either already or after
        /// ConvertToModem, WaitForConversion and a second IsModem check. Every device is visited
        /// even after one succeeds. Example: a Welterex device that is already a modem and a ZTE
        /// device needing conversion are both handled, and the result is true.
        /// </summary>
        internal bool Convert()
        {
            bool ok = false;

            foreach (MassStorageDevice msd in this.massStDevs)
            {
                if (msd.IsPresent())
                {
                    if (msd.IsModem())
                    {
                        ok = true;
                    }
                    else if (msd.ConvertToModem())
                    {
                        // A failed ConvertToModem skips the wait and the recheck, leaving ok
                        // unchanged.
                        msd.WaitForConversion();

                        if (msd.IsModem())
                        {
                            ok = true;
                        }
                    }
                }
            }

            return ok;
        }
    }
}
