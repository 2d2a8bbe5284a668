using System.Collections.Generic;

namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{
	/// <summary> Defines RNDIS messaging operations.
	/// </summary>
	/// <remarks>
	/// See QuickStart documentation: RNDIS Command Set, Chapter 6.4 SMS.
	/// </remarks>
	interface IRndisSmsHandler
	{
		string Token{set;get;}
		void UpdateSmsInfo();
		List<QsSmsMessage> QuerySmsList();
		void SetServiceCenterAddress(string sca);
		bool DeleteSms(string[] indexArray);
		bool SendSms(string content);
		/// <summary>
		/// LocalUnread and LocalMax hold the values from the last UpdateSmsInfo call.
		/// </summary>
		int LocalUnread { get; }
		int LocalMax { get; }
	}
}
