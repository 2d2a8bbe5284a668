/*
 * Describes an operating-system precondition for device support that adds an architecture string
 * and a content string.
 */
namespace Galrotro.Base.Contracts
{
    public interface IL0DeviceSupportOptionOperatingSystem : IL0DeviceSupportOptionPrecondition
    {
        string Architecture { get; }
        string Content { get; }
    }
}
