/*
 * Holds one route as IPAddress objects for destination, mask and next hop, plus interface index
 * and metric as long. Unlike the byte-struct row in IphlpapiDll, it carries no policy, protocol or
 * age.
 */
using System.Net;
using Galrotro.Base.Contracts;
namespace Galrotro.Base.Win32
{
	internal class Win32MibIpforwardrow : IWin32MibIpforwardrow
	{
		/// <summary>
		/// These references stay null until set, and readers receive null if nothing was assigned.
		/// </summary>
		IPAddress forwardDest;
		IPAddress forwardMask;
		IPAddress forwardNextHop;
		long forwardIfIndex;
		long forwardMetric1;

		public virtual IPAddress ForwardDest
		{
			get
			{
				return forwardDest;
			}
			set
			{
				forwardDest = value;
			}
		}                    
		public virtual IPAddress ForwardMask
		{
			get
			{
				return forwardMask;
			}
			set
			{
				forwardMask = value;
			}
		}                     
		public virtual IPAddress ForwardNextHop
		{
			get
			{
				return forwardNextHop;
			}
			set
			{
				forwardNextHop = value;
			}
		}                     
		public virtual long ForwardIfIndex
		{
			get
			{
				return forwardIfIndex;
			}
			set
			{
				forwardIfIndex = value;
			}
		}                     
		public virtual long ForwardMetric1
		{
			get
			{
				return forwardMetric1;
			}
			set
			{
				forwardMetric1 = value;
			}
		}                     
	}


}
