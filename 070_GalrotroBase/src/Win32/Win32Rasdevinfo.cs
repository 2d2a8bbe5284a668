/*
 * Pairs a Win32Rasdt device type with a device name. Both properties just read and write their
 * field.
 */
using Galrotro.Base.Contracts;
namespace Galrotro.Base.Win32
{
	internal class Win32Rasdevinfo : IWin32Rasdevinfo
	{
		Win32Rasdt deviceType;
		string deviceName;

		public virtual Win32Rasdt DeviceType
		{
			get
			{
				return deviceType;
			}
			set
			{
				deviceType = value;
			}
		}                    
		public virtual string DeviceName
		{
			get
			{
				return deviceName;
			}
			set
			{
				deviceName = value;
			}
		}                     
	}


}
