namespace Galrotro.Core.Internals.WlanManager
{
	using Galrotro.Core.Contracts;
	using Galrotro.Core.Interfaces;

	/// <summary>
	/// Adds <see cref="Quality"/> to <see cref="WlanConnection"/>.
	/// </summary>
	internal class QosWlanConnection : WlanConnection, IQosWlanConnection
	{
		public QosCheckResult Quality
		{
			get;
			set;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:QosWlanConnection"/> class.
		/// </summary>
		internal QosWlanConnection(
			WlanManager parent,
			IGlobalWifi globalWifi,
			string name,
			ConnectionStatus status,
			WlanConnectionProfile profile,
			int signalQuality,
			bool securityEnabled,
			L2WlanConnectionType connectionType,
			L2WlanAuthenticationType authenticationType,
			L2WlanEncryptionType encryptionType) :
			base(
				parent,
				globalWifi,
				name,
				status,
				profile,
				signalQuality,
				securityEnabled,
				connectionType,
				authenticationType,
				encryptionType)
		{
			// Starts as NotChecked until a quality check assigns a result.
			Quality = QosCheckResult.NotChecked;
		}
	}
}
