/*
 * Declares a ConnectionProfile subtype whose constructor only forwards its bearer argument to the
 * base class.
 */
using Galrotro.Data;

namespace Galrotro.Model.Connection
{
    public class WLanProfile : ConnectionProfile
    {
        public WLanProfile(RankModuleType bearer)
            : base(bearer)
        {
        }
    }
}
