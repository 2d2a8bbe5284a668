/*
 * Declares the start stages and the SIM code kinds PIN, PIN2, PUK and PUK2, with Unknown as zero.
 */
using System;
using System.Runtime.InteropServices;

namespace Galrotro.Data
	{
	public enum MISALIAStartState
		{Init, InvisiblePart, OnRcvThread, VisiblePart, Exiting};
	
	#region PinPuk enum
	[Serializable()]
	[ComVisible(false)]
	public enum PinPuk
	  {
	  Unknown = 0,
	  PIN,
	  PIN2,
	  PUK,
	  PUK2,
	  };
	#endregion
	}
