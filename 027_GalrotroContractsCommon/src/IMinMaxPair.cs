/*
 * Write-only minimum and maximum bounds; this interface gives no way to read them back.
 */
namespace Galrotro.Contracts.Common
{
    public interface IMinMaxPair
    {
        int Minimum { set; }

        int Maximum { set; }
    }
}
