/*
 * Holds a provider status, a success flag and a reason string, all set once by the constructor.
 */
namespace Galrotro.DeviceAccess.Contracts {
    public class ProviderStatusChangeData {
        private L1ProviderStatusData Status { get; set; }

        private bool Success { get; set; }

        private string Reason { get; set;}


        public ProviderStatusChangeData(L1ProviderStatusData s, bool sc, string r) {
            Status = s;
            Success = sc;
            Reason = r;
        }
    }
}
