/*
 * A WLAN connection that also carries the result of a QoS check. That result starts as Unknown.
 * Every other field, state rule and event comes unchanged from WlanConnection.
 */
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.Core.Internals.WlanManager
{
    class QosWlanConnection : WlanConnection, IQosWlanConnection
    {
        #region IQosWlanConnection Members

        /// <summary>
        /// Setting Quality runs no validity check and raises no Changed event, unlike the
        /// Throughput setter in the base class.
        /// </summary>
        public QosCheckResult Quality { get; set; }

        #endregion

        #region Construction

        internal QosWlanConnection(string name, ConnectionStatus status, WlanConnectionProfile profile,
                                    int signalQualityInPercent, SignalStrength signalQualityInFiveBars,
                                    bool securityEnabled, L2WlanConnectionType connectionType, L2WlanAuthenticationType authenticationType, L2WlanEncryptionType encryptionType, IL0DelegateHandler delegateHandler)
            : base(name, status, profile, signalQualityInPercent, signalQualityInFiveBars, securityEnabled, connectionType, authenticationType, encryptionType, delegateHandler)
        {
            // The base constructor has already run, so every base field is set before Quality gets
            // its start value.
            Quality = QosCheckResult.Unknown;
        }

        #endregion
    }
}
