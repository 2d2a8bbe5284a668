/*
 * An immutable pair of a request id and an integer status, both fixed at construction.
 */
namespace MbnHelper {
	using System;

	internal class MbbEventExArgs {
		public MbbEventExArgs(UInt32 requestID, Int32 status) {
			m_requestID = requestID;
			m_status = status;
		}

		private UInt32 m_requestID;
		public UInt32 RequestId {
			get { return m_requestID; }
		}

		private Int32 m_status;
		public Int32 Status {
			get { return m_status; }
		}
	}
}
