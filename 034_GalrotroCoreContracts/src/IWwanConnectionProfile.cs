using System;
using Galrotro.Core.Contracts;
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Wwan profiles will be stored per Opco and market segment in setup.xml file.
    /// </summary>
    public interface IWwanConnectionProfile : IConnectionProfile
    {
        /// <summary>
        /// Set preferred connection
        /// </summary>
        ConnectionPreference Preference { get; }

        /// <summary>
        /// The user wants a Web session, if WWAN profile is not static.
        /// </summary>
        Boolean IsWebSession { get; }

        /// <summary>
        /// VF-3498 AB unlimited 
        /// this seems redundant to NetRestriction field, but it might be used later
        /// when any profile provides this property, thus DAL becomes responsible to handle it
        /// </summary>
        SwitchingBehaviourMode SwitchingBehaviour { get; }
    }
} // Galrotro.Core.Contracts
