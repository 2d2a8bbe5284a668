using System;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
	/// <summary>
	/// Stores the status of the phonebook of the connected device
	/// </summary>
	[Serializable]
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	public sealed class PhonebookData
	{
		/// <summary>
		/// Only AdditionalInfo is set here. Every other member keeps its type default (0, false,
		/// DateTime.MinValue), not the values from Reset, so call Reset to get the startup state.
		/// </summary>
		public PhonebookData()
		{
			AdditionalInfo = String.Empty;
		}

		/// <summary>
		/// \copydoc idPhonebookIsReady
		///
		/// </summary>
		public InfoMode IsReady { get; set; }

		/// <summary>
		/// \copydoc idPhonebookSupportsSim
		///
		/// </summary>
		public bool SupportsContactsOnSim { get; set; }

		/// <summary>
		/// \copydoc idPhonebookSupportsDevice
		///
		/// </summary>
		public bool SupportsContactsOnDevice { get; set; }

		/// <summary>
		/// \copydoc idPhonebookFreeSimContactsCapacity
		///
		/// </summary>
		public int FreeSimContactsCapacity { get; set; }

		/// <summary>
		/// \copydoc idPhonebookFreeDeviceContactsCapacity
		///
		/// </summary>
		public int FreeDeviceContactsCapacity { get; set; }

		/// <summary>
		/// \copydoc idPhonebookNumberSimContactsUsed
		/// </summary>
		public int NumberSimContactsUsed { get; set; }

		/// <summary>
		/// \copydoc idPhonebookNumberDeviceContactsUsed
		///
		/// </summary>
		public int NumberDeviceContactsUsed { get; set; }

		/// <summary>
		/// \copydoc idPhonebookMaxSimContactNameLength
		///
		/// </summary>
		public int MaxSimContactNameLength { get; set; }

		/// <summary>
		/// \copydoc idPhonebookMaxDeviceContactNameLength
		///
		/// </summary>
		public int MaxDeviceContactNameLength { get; set; }

		/// <summary>
		/// \copydoc ph_numberlen
		///
		/// </summary>
		public int MaxSimContactNumberLength { get; set; }

		/// <summary>
		/// \copydoc ph_numberlen
		///
		/// </summary>
		public int MaxDeviceContactNumberLength { get; set; }

		/// <summary>
		/// \copydoc ph_unicode
		///
		/// </summary>
		public bool PhonebookSupportsUnicode { get; set; }

		/// <summary>
		/// \copydoc idPhonebookAdditionalInfo
		///
		/// </summary>
		public String AdditionalInfo { get; set; }

		/// <summary>
		/// \copydoc idPhonebookTimestamp
		///
		/// </summary>
		public DateTime Timestamp { get; set; }

		/// <summary>
		/// Reset to startup value
		/// </summary>
		public void Reset()
		{
			IsReady = InfoMode.Unknown;
			// int.MinValue sets these four counts apart from any real count of zero or more. The
			// length limits below reset to 0 instead.
			FreeDeviceContactsCapacity = int.MinValue;
			FreeSimContactsCapacity = int.MinValue;
			NumberDeviceContactsUsed = int.MinValue;
			NumberSimContactsUsed = int.MinValue;
			MaxDeviceContactNameLength = 0;
			MaxSimContactNameLength = 0;
			MaxDeviceContactNumberLength = 0;
			MaxSimContactNumberLength = 0;
			SupportsContactsOnDevice = false;
			SupportsContactsOnSim = false;
			PhonebookSupportsUnicode = false;
			AdditionalInfo = String.Empty;
			// DateTime.MinValue marks a timestamp that has not been set since the reset.
			this.Timestamp = DateTime.MinValue;
		}

		public override string ToString()
		{
			// After Reset, the four counts print as -2147483648.
			return "PhonebookData Status=" + IsReady.ToString() +
				"; Supports SIM=" + SupportsContactsOnSim.ToString() +
				"/DEV=" + SupportsContactsOnDevice.ToString() +
				"; Free SIM=" + FreeSimContactsCapacity.ToString() +
				"/DEV=" + FreeDeviceContactsCapacity.ToString() +
				"; Used SIM=" + NumberSimContactsUsed.ToString() +
				"/DEV=" + NumberDeviceContactsUsed.ToString() +
				Environment.NewLine +
				"MaxNameLen SIM=" + MaxSimContactNameLength.ToString() +
				"/DEV=" + MaxDeviceContactNameLength.ToString() +
				"; MaxNumberLen SIM=" + MaxSimContactNumberLength.ToString() +
				"/DEV=" + MaxDeviceContactNumberLength.ToString() +
				"; Unicode=" + PhonebookSupportsUnicode.ToString() +
				"; Time=" + Galrotro.Data.Utilities.FormatHHmmssfff(this.Timestamp) +
				"; Inf=" + AdditionalInfo;
		}
	}
}
