/*
 * One country from CliRasGetCountryInfo: id, dialing code and name.
 */
namespace Galrotro.Base.Contracts
{
    public interface IWin32Rasctryinfo
    {
        int CountryId { get; }
        int CountryCode { get; }
        string CountryName { get; }
    }
}
