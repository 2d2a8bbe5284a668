/*
 * Enumerations for a synchronisation source and how often synchronisation repeats.
 */
namespace Galrotro.SmsProfileManager {
    public enum SynchroniseType {
        None,
        SimCard,
    }

    public enum SynchroniseTimeInterval {
        Never,
        Daily,
        Weekly,
        Monthly,
    }
}
