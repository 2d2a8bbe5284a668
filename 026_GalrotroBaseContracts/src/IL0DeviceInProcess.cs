/*
 * Exposes a device's manufacturer, reference and extra information, and fills a caller-owned list
 * with support options.
 */
using System.Collections.Generic;

namespace Galrotro.Base.Contracts {

    public interface IL0DeviceInProcess {
        string Manufacturer { get; }
        string Reference { get; }
        IL0DeviceExtraInformation ExtraInformation { get; }

        void GetSupportOptions(IList<IL0DeviceSupportOption> supportOptions);
    }
}
