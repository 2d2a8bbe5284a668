/*
 * Extends a WLAN connection with a quality-of-service result. Every constructor argument is passed
 * unchanged to WlanConnection, and the only added state is Quality.
 */
using Galrotro.Core.Interfaces;
using Galrotro.Core.Contracts;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.BusinessLogic
{
    internal class QosWlanConnection : WlanConnection, IQosWlanConnection
    {
        /// <summary>
        /// The setter is internal, so only code inside this assembly can record the result of a
        /// quality check.
        /// </summary>
        public QosCheckResult Quality { get; internal set; }

        internal QosWlanConnection(SessionManager parent, string name, ConnectionStatus status, 
            IWlanConnectionProfile profile, uint speed, uint signalQuality, bool securityEnabled, 
            L2WlanConnectionType connectionType, L2WlanAuthenticationType authenticationType, L2WlanEncryptionType encryptionType,
            IL0DelegateHandler delegateHandler)
            : base(parent, name, status, profile, speed, signalQuality, securityEnabled, 
                connectionType, authenticationType, encryptionType, delegateHandler)
        {
            // The quality starts as Unknown until a check has stored a result.
            this.Quality = QosCheckResult.Unknown;
        }
    }
}
