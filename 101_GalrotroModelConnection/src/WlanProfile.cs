/*
 * WLAN profiles are ConnectionProfile instances created with a given bearer.
 */
using Galrotro.Contracts.Common;
using Galrotro.Data;

namespace Galrotro.Model.Connection
{
    public class WlanProfile : ConnectionProfile
    {
        public WlanProfile(RankModuleType bearer): base(bearer){}
    }
}
