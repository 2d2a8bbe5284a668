/*
 * Phonebook snapshot covering SIM and device storage: contacts used, free capacity, maximum name
 * and number lengths, Unicode support, a status and error text. Setters are internal to this
 * assembly.
 */
using Galrotro.DeviceAccess.Contracts;


namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class PhonebookData : IL1PhonebookData
    {
        public bool SupportsContactsOnSim
        {
            get;
            internal set;
        }

        public bool SupportsContactsOnDevice
        {
            get;
            internal set;
        }

        public int NumberSimContactsUsed
        {
            get;
            internal set;
        }

        public int FreeSimContactsCapacity
        {
            get;
            internal set;
        }

        public int NumberDeviceContactsUsed
        {
            get;
            internal set;
        }

        public int FreeDeviceContactsCapacity
        {
            get;
            internal set;
        }

        public int MaxSimContactNameLength
        {
            get;
            internal set;
        }

        public int MaxSimContactNumberLength
        {
            get;
            internal set;
        }

        public int MaxDeviceContactNameLength
        {
            get;
            internal set;
        }

        public int MaxDeviceContactNumberLength
        {
            get;
            internal set;
        }

        public bool PhonebookSupportsUnicode
        {
            get;
            internal set;
        }

        public L1PhonebookStatus Status
        {
            get;
            internal set;
        }

        public string ErrorInfo
        {
            get;
            internal set;
        }


		/// <summary>
		/// The constructor starts every field in an explicit unfilled state: Status Unknown, all
		/// flags false, maximum lengths 0 and ErrorInfo empty. The four used and free counts start
		/// at int.MinValue, a negative value no real count takes, so an unfilled count can be told
		/// apart from a real 0.
		/// </summary>
		internal PhonebookData()
		{
		    this.Status = L1PhonebookStatus.Unknown;
		    
		    SupportsContactsOnSim = false;
			SupportsContactsOnDevice = false;
			PhonebookSupportsUnicode = false;
			NumberSimContactsUsed = int.MinValue;
			FreeSimContactsCapacity = int.MinValue;
			MaxSimContactNameLength = 0;
			MaxSimContactNumberLength = 0;
			NumberDeviceContactsUsed = int.MinValue;
			FreeDeviceContactsCapacity = int.MinValue;
			MaxDeviceContactNameLength = 0;
			MaxDeviceContactNumberLength = 0;
			ErrorInfo = string.Empty;
		}
    }
}
