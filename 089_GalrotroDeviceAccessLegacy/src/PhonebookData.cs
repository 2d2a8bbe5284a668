using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Legacy
{
   /// <summary>
   /// Storage Information about the phonebook.
   /// </summary>
   internal class PhonebookData : IL1PhonebookData
   {
      #region Interface members: IL1PhonebookData

      /// <summary>
      /// Supports contacts on SIM.
      /// </summary>
      public bool SupportsContactsOnSim{ get; internal set; }

      /// <summary>
      /// Supports contacts on device.
      /// </summary>
      public bool SupportsContactsOnDevice { get; internal set; }

      /// <summary>
      /// No of SIM phonebook entries used.
      /// </summary>
      public int NumberSimContactsUsed{ get; internal set; }

      /// <summary>
      /// Free SIM phonebook entries.
      /// </summary>
      public int FreeSimContactsCapacity{ get; internal set; }

      /// <summary>
      /// Number of device phonebook entries used.
      /// </summary>
      public int NumberDeviceContactsUsed{ get; internal set; }

      /// <summary>
      /// Free device phonebook entries.
      /// </summary>
      public int FreeDeviceContactsCapacity{ get; internal set; }

      /// <summary>
      /// Maximum number of char a SIM phonebook name.
      /// </summary>
      public int MaxSimContactNameLength{ get; internal set; }

      /// <summary>
      /// Maximum number of char a SIM phonebook number.
      /// </summary>
      public int MaxSimContactNumberLength{ get; internal set; }

      /// <summary>
      /// Maximum number of char a device phonebook name.
      /// </summary>
      public int MaxDeviceContactNameLength{ get; internal set; }

      /// <summary>
      /// Maximum number of char a device phonebook number.
      /// </summary>
      public int MaxDeviceContactNumberLength{ get; internal set; }

      /// <summary>
      /// Eventually unicode supported on SIM phonebook.
      /// </summary>
      public bool PhonebookSupportsUnicode { get; internal set; }

      /// <summary>
      /// Phonebook status, system still reading or ready.
      /// </summary>
      public L1PhonebookStatus Status { get; internal set; }

      /// <summary>
      /// Phone book error info
      /// </summary>
      public string ErrorInfo { get; internal set; }

      #endregion Interface members

      #region Internal member functions

      /// <summary>
      /// Minimum int marks counts as not yet read, and the status starts as ReadInProgress until
      /// the phonebook has been read.
      /// </summary>
      internal PhonebookData()
      {
         Status = L1PhonebookStatus.ReadInProgress;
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

      #endregion Internal member functions
   }
}
