/*
 * Carries one SMS PDU string with its length, send status and request id; only code in this
 * assembly can change them after construction.
 */
namespace MbnHelper {
	using System;

	internal class MbbPduData {
		public MbbPduData() {
		}

		public MbbPduData(String PduString, int pduLength, MbbSmsSendStatus sendStatus) {
			this.PduString = PduString;
			this.Length = pduLength;
			this.SendStatus = sendStatus;
		}

		public String PduString {
			get;
			internal set;
		}

		public Int32 Length {
			get;
			internal set;
		}

		public MbbSmsSendStatus SendStatus {
			get;
			internal set;
		}

		public Int32 RequestId {
			get;
			internal set;
		}
	}
}
