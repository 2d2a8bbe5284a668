using System;
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
	/// <summary>
	/// Available Network.
	/// This class is \idata
	/// </summary>
	[Serializable]
	[ComVisible(false)]
	public sealed class Network
	{
		/// <summary>
		/// \copydoc Galrotro.idOperatorID
		/// </summary>
		public int OperatorID { get; set; }

		/// <summary>
		/// \copydoc Galrotro.idName
		/// </summary>
		public String Name { get; set; }

		/// <summary>
		/// \copydoc Galrotro.idBearer
		/// </summary>
		public ConnectionType Bearer { get; set; }

		/// <summary>
		/// \copydoc Galrotro.idh_netwstat
		/// </summary>
		public NetworkStatus Status { get; set; }

		/// <summary>
		/// Name is not checked. A null name is printed as empty by ToString.
		/// </summary>
		public Network(int operatorId, string name, ConnectionType bearer, NetworkStatus status)
		{
			this.OperatorID = operatorId;
			this.Name = name;
			this.Bearer = bearer;
			this.Status = status;
		}

		/// <summary>
		/// Dumps all available data.
		/// </summary>
		/// <returns>The data dump string</returns>
		public override string ToString()
		{
			string outF = "OpID={0} N={1} B={2} Status={3}";

			// Produces text like "OpID=5 N=Home B=<bearer> Status=<status>".
			return string.Format(outF, this.OperatorID.ToString(), this.Name, this.Bearer.ToString(), this.Status.ToString());
		}
	}
}
