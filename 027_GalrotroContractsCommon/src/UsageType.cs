/*
 * Usage categories that pair volume or time with session or monthly scope.
 */
namespace Galrotro.Contracts.Common
{
    public enum UsageType
    {
        VolumeSession,
        TimeSession,
        VolumeMonthly,
        TimeMonthly
    }
}
