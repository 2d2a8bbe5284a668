/*
 * Plain holder for one interface row: index, type, speed, operational status, inbound and outbound
 * octet counts, and description. The properties store values as given, with no range checks.
 */
using System;
using Galrotro.Base.Contracts;
namespace Galrotro.Base.Win32
{
	internal class Win32MibIfrow : IWin32MibIfrow
	{
		long index;
		Win32IfType type;
		long speed;
		Win32IfOperStatus operStatus;
		/// <summary>
		/// The counters are long, so values above uint range fit here without wrapping.
		/// </summary>
		long inOctets;
		long outOctets;
		string description;

		public virtual long Index
		{
			get
			{
				return index;
			}
			set
			{
				index = value;
			}
		}                    
		public virtual Win32IfType Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}                     
		public virtual long Speed
		{
			get
			{
				return speed;
			}
			set
			{
				speed = value;
			}
		}                     
		public virtual Win32IfOperStatus OperStatus
		{
			get
			{
				return operStatus;
			}
			set
			{
				operStatus = value;
			}
		}                     
		public virtual long InOctets
		{
			get
			{
				return inOctets;
			}
			set
			{
				inOctets = value;
			}
		}                     
		public virtual long OutOctets
		{
			get
			{
				return outOctets;
			}
			set
			{
				outOctets = value;
			}
		}                     
		public virtual string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}                     
	}


}
