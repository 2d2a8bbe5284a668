using Galrotro.Data;

namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Adds display flags and a change notice for each service type.
    /// </summary>
    public interface IL0UsageLimit : IL0Limit
    {
        void Changed(ServiceType serviceType);
        // true: the mobile (WWAN) limits; false: the WLAN ones
        void Changed(bool forMobile);
        bool ShowHours { get; set; }
        bool ShowMB { get; set; }
    }
}
