/*
 * Dial-up additions to a profile: default and locked flags and a ProfilePrefix string.
 */
namespace Galrotro.Contracts.Common
{
    public interface IConnectionProfileDialUpExtension
    {
        bool IsDefaultProfile { get; set; }

        bool IsLockedProfile { get; set; }

        string ProfilePrefix { get; set; }
    }
}
