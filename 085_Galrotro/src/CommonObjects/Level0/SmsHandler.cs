/*
 * Stores message limits and counts next to the service-center address, status and storage values
 * for a device. The class only holds values, so keeping MessageCount within MaxMessageNumber is
 * left to whatever code sets them.
 */
using System;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level0
{
	/// <summary>
	/// SMS settings; it starts unsupported with no storage and zero message counts.
	/// </summary>
	internal class SmsHandler
	{
		internal Int32 MaxMessageNumber { get; set; }
		internal String ServiceCenterAddress { get; set; }
		internal Int32 MessageCount { get; set; }
		internal JalnetiaSmsStatus Status { get; set; }
		internal JalnetiaSmsStorage SupportedStorage { get; set; }
		internal JalnetiaSmsStorage Storage { get; set; }

		internal SmsHandler()
		{
			this.MaxMessageNumber = 0;
			this.MessageCount = 0;
			this.ServiceCenterAddress = String.Empty;
			this.Status = JalnetiaSmsStatus.NotSupported;
			this.Storage = JalnetiaSmsStorage.NotSupported;
			this.SupportedStorage = JalnetiaSmsStorage.NotSupported;
		}
	}
}
