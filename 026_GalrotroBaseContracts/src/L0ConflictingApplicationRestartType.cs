/*
 * Restart kinds numbered None 0 through Special 5. Each alias below reuses one of these values;
 * for example, ContinueService equals Continue, which is 2. Because values repeat, Enum.ToString
 * on such a value may return either name.
 */
namespace Galrotro.Base.Contracts
{
    public enum L0ConflictingApplicationRestartType
    {
        None = 0,
        Start,
        Continue,
        Normal,
        Ordered,
        Special,

        // Names the core/GUI use
        StartProcess = Start,
        ContinueService = Continue,
        IndividuallyInSequence = Normal,
        IndividuallyByOrder = Ordered,
        InTransaction = Special,
    }
}
