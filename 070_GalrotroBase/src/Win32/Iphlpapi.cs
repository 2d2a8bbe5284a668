/*
 * Keeps one shared instance, created on first request behind a lock. Also defines value structs
 * for an IPv4 address held as four separate bytes and for a forwarding-table row built from them.
 * Static helpers compare two addresses byte by byte and render an address or a whole row as text.
 */
using System;
using Galrotro.Base.Contracts;
using System.Runtime.InteropServices;
namespace Galrotro.Base.Win32
{
	public class IphlpapiDll : IWin32IphlpapiDll
	{
		private static readonly object singletonLock = new object();
		private static IphlpapiDll singleton;

		/// <summary>
		/// The lock makes the null check and the creation one atomic step, so concurrent first
		/// callers all receive the same instance.
		/// </summary>
		public static IphlpapiDll GetObject()
		{
			lock(singletonLock)
			{
				if(singleton == null)
				{
					singleton = new IphlpapiDll();
				}
				return singleton;
			}
		}

		private IphlpapiDll()
		{
		}
		/// <summary>
		/// Byte A is the leftmost part of the dotted form and D the rightmost, as ToString shows.
		/// </summary>
		public struct Ipv4Address
		{
			public byte A; 
			public byte B; 
			public byte C; 
			public byte D; 
            
		}
        
		public struct MibIpForwardRow
		{
			public Ipv4Address ForwardDest; 
			public Ipv4Address ForwardMask; 
			public uint ForwardPolicy; 
			public Ipv4Address ForwardNextHop; 
			public uint ForwardIfIndex; 
			public uint ForwardProto; 
			public uint ForwardAge; 
			public uint ForwardMetric1; 
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool Equals(Ipv4Address adr1, Ipv4Address adr2) 
		{
			return ((((adr1.A==adr2.A)&&(adr1.B==adr2.B))&&(adr1.C==adr2.C))&&(adr1.D==adr2.D));
		}

		public static string ToString(Ipv4Address IPv4) 
		{
			byte destPart4 = IPv4.D;
			byte destPart3 = IPv4.C;
			byte destPart2 = IPv4.B;
			byte destPart1 = IPv4.A;
            
			return (destPart1.ToString()+"."+destPart2.ToString()+"."+destPart3.ToString()+"."+destPart4.ToString());
		}

		public static string ToString(MibIpForwardRow row)
		{
			// Columns are tab-separated and right-aligned to width 15 or 10. Their order is
			// destination, mask, interface index, metric, next hop, policy, protocol, age, which
			// differs from the struct's field order.
			return String.Format("{0,15}\t{1,15}\t{2,10}\t{3,10}\t{4,15}\t{5,10}\t{6,10}\t{7,10}", ToString(row.ForwardDest),
				ToString(row.ForwardMask), row.ForwardIfIndex, row.ForwardMetric1, ToString(row.ForwardNextHop),
				row.ForwardPolicy, row.ForwardProto, row.ForwardAge);
		}
	}


}
