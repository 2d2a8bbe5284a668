/*
 * Holds connection statistics: bytes sent, bytes received and connect duration. Each is stored as
 * an int with no unit conversion or checks.
 */
using Galrotro.Base.Contracts;
namespace Galrotro.Base.Win32
{
	internal class Win32RasStats : IWin32RasStats
	{
		/// <summary>
		/// Being int, each counter holds at most int.MaxValue.
		/// </summary>
		int bytesXmited;
		int bytesRcved;
		int connectDuration;

		public virtual int BytesXmited
		{
			get
			{
				return bytesXmited;
			}
			set
			{
				bytesXmited = value;
			}
		}                    
		public virtual int BytesRcved
		{
			get
			{
				return bytesRcved;
			}
			set
			{
				bytesRcved = value;
			}
		}                    
		public virtual int ConnectDuration
		{
			get
			{
				return connectDuration;
			}
			set
			{
				connectDuration = value;
			}
		}                    
	}


}
