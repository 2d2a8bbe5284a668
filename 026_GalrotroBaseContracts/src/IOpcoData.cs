/*
 * Operator configuration: the user account type, a market segment read and written per PLMN, the
 * PLMN, country and dialing prefixes, and the operator root directory and EULA path. SetOPCO takes
 * the same five values that the settable VF_ properties expose.
 */
using Galrotro.Data;

namespace Galrotro.Base.Contracts
{
    public interface IOpcoData
    {
        AccountType UserAccount { get; set; }

        string SetupMarketSegment(string plmn);
        string SetupMarketSegmentDefault { get; }
        string ReadMarketSegment(string plmn);
        string MarketSegment { get; }
        void WriteMarketSegment(string plmn, string ms);
        string SetupPLMN { get; }
        string VF_PLMN { get; set; }
        string VF_COUNTRY { get; set; }
        string VF_PHONE_PREFIX { get; set; }
        string VF_TRUNK_PREFIX { get; set; }
        bool VF_DisplayLocalNumber { get; set; }
        string CountryCodePLMN { get; }
        string OpcoRootDirectory { get; }
        /// <summary>
        /// Takes a PLMN and a country explicitly, unlike the OpcoRootDirectory property.
        /// </summary>
        string GetOpcoRootDirectory(string vfplmn, string vfcountry);
        string EulaPath { get; }
        void SetOPCO(string plmn, string country, string phonePrefix, string trunkPrefix, bool displayLocalNumber);
        void SetDefaultOPCO(bool newBuild);
        bool IsDefaultOPCO();
        bool IsOpcoSelected();
        bool IsOpcoChanged(string homeOpId);
    }
}
