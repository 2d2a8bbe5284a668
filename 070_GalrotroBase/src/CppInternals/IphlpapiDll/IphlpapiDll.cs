/*
 * Provides one shared, lazily created wrapper object that forwards error logging to Win32Common,
 * along with plain data holders for adapter index maps, adapter details, interface table rows and
 * IPv4 route rows. The holders keep whatever values callers assign through virtual get/set
 * properties and do no checking or conversion of their own.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Base.Win32;

namespace Galrotro.Base.CppInternals.IphlpapiDll
{
	internal class IphlpapiDll : IWin32IphlpapiDll
	{
		/// <summary>
		/// Guards the first creation of singleton; it is static, so every caller in the process
		/// locks the same object.
		/// </summary>
		private static readonly object singletonLock = new object();
		private static IphlpapiDll singleton = null;

		private IphlpapiDll()
		{
		}

		#region singleton
		/// <summary>
		/// Returns the same instance on every call; the private constructor makes this the only way
		/// to get one.
		/// </summary>
		public static IphlpapiDll GetObject()
		{
			lock (singletonLock)
			{
				// Checked inside the lock so two threads arriving together cannot both see null
				// and build two instances.
				if (singleton == null)
				{
					singleton = new IphlpapiDll();
				}
			}

			// The field is read after the lock is released; once assigned it is never reset in
			// this class.
			return singleton;
		}
		#endregion

        #region helpers
		static void LogError(string error)
		{
			Win32Common.LogError(error);
		}

		static void LogFunctionAndError(string cliFunctionName, string win32FunctionName, uint errorValue)
		{
			Win32Common.LogFunctionAndError(cliFunctionName, win32FunctionName, errorValue);
		}
		#endregion
	}


	#region helper classes
	internal class Win32IpAdapterIndexMap : IWin32IpAdapterIndexMap
	{
		private long index;
		private string name;

		#region IWin32IpAdapterIndexMap interface
		public virtual long Index
		{
			get { return this.index; }
			set { this.index = value; }
		}

		public virtual string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}
		#endregion
	}

	internal class Win32IpAdapterInfo : IWin32IpAdapterInfo
	{
		private long index;
		private string adapterName;
		private string description;
		private int type;
		/// <summary>
		/// The array is stored and returned by reference, so changing its bytes after reading
		/// MacAddress also changes this object's value.
		/// </summary>
		private byte[] macAddress;

		#region IWin32IpAdapterInfo interface
		public virtual long Index
		{
			get { return this.index; }
			set { this.index = value; }
		}

		public virtual string AdapterName
		{
			get { return this.adapterName; }
			set { this.adapterName = value; }
		}

		public virtual string Description
		{
			get { return this.description; }
			set { this.description = value; }
		}

		public virtual int Type
		{
			get { return this.type; }
			set { this.type = value; }
		}

		public virtual byte[] MacAddress
		{
			get { return this.macAddress; }
			set { this.macAddress = value; }
		}
		#endregion
	}

	internal class Win32MibIfrow : IWin32MibIfrow
	{
		private long index;
		/// <summary>
		/// Type and OperStatus use enums here, while Win32IpAdapterInfo keeps its adapter type as a
		/// plain int.
		/// </summary>
		private Win32IfType type;
		private long speed;
		private Win32IfOperStatus operStatus;
		private long inOctets;
		private long outOctets;
		private string description;

		#region IWin32MibIfrow interface
		public virtual long Index
		{
			get { return this.index; }
			set { this.index = value; }
		}

		public virtual Win32IfType Type
		{
			get { return this.type; }
			set { this.type = value; }
		}

		public virtual long Speed
		{
			get { return this.speed; }
			set { this.speed = value; }
		}

		public virtual Win32IfOperStatus OperStatus
		{
			get { return this.operStatus; }
			set { this.operStatus = value; }
		}

		public virtual long InOctets
		{
			get { return this.inOctets; }
			set { this.inOctets = value; }
		}

		public virtual long OutOctets
		{
			get { return this.outOctets; }
			set { this.outOctets = value; }
		}

		public virtual string Description
		{
			get { return this.description; }
			set { this.description = value; }
		}
		#endregion
	}

	internal class Win32MibIpforwardrow : IWin32MibIpforwardrow
	{
		/// <summary>
		/// Destination, mask and next hop are held as IPAddress objects; nothing checks that the
		/// mask fits the destination.
		/// </summary>
		private System.Net.IPAddress forwardDest;
		private System.Net.IPAddress forwardMask;
		private System.Net.IPAddress forwardNextHop;
		private long forwardIfIndex;
		private long forwardMetric1;

		#region IWin32MibIpforwardrow interface
		public virtual System.Net.IPAddress ForwardDest
		{
			get { return this.forwardDest; }
			set { this.forwardDest = value; }
		}

		public virtual System.Net.IPAddress ForwardMask
		{
			get { return this.forwardMask; }
			set { this.forwardMask = value; }
		}
		
		public virtual System.Net.IPAddress ForwardNextHop
		{
			get { return this.forwardNextHop; }
			set { this.forwardNextHop = value; }
		}

		public virtual long ForwardIfIndex
		{
			get { return this.forwardIfIndex; }
			set { this.forwardIfIndex = value; }
		}

		public virtual long ForwardMetric1
		{
			get { return this.forwardMetric1; }
			set { this.forwardMetric1 = value; }
		}
		#endregion
	}
	#endregion
}
