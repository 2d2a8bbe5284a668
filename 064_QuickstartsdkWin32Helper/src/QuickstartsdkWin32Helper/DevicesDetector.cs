/*
 * Gives one shared detector that reads fields of a native device record through the activeDevice
 * pointer and raises removal and suspend events. Callers get the instance from getInstance, set
 * activeDevice, and then call the getters. Each string getter builds its result from
 * null-terminated UTF-16 characters that start at a fixed byte offset into that record.
 */
using System;

namespace QuickstartsdkWin32Helper
{
public class DevicesDetector
{
	private static bool instanceFlag = false;
    private static DevicesDetector single = null;
	
	private static unsafe HWND__* hwndHiddenWindow;

	public unsafe W32Device* activeDevice = null;

	private int DeviceIsReadyIntern;
	public int DeviceIsReady
	{
		get{ return DeviceIsReadyIntern;}
		set{ DeviceIsReadyIntern = value;}
	}
	
	/// <summary>
	/// The first call creates the instance and sets instanceFlag. Every later call returns that
	/// same object.
	/// </summary>
	public static DevicesDetector getInstance()
    {
        if (!instanceFlag)
        {
            single = new DevicesDetector(); 
            instanceFlag = true;
			return single;
		} else {
			return single;
		}
    }
	
	public void ReadSupportedDevices()
	{
		NativeMethods.ReadXmlConfig();
	}

    public unsafe int IsValidDevice()
    {
        // Returns 1 only when a device is set and its DeviceType is nonzero. A null pointer gives
        // 0 without being dereferenced.
        if ((activeDevice != null) && (activeDevice->DeviceType != 0))
        {
            return 1;
        } else {
            return 0;
        }
    }

    public unsafe string GetDeviceName()
    {
        return new string((char*)activeDevice);
    }

    public unsafe string GetDeviceManufacturer()
    {
        // The byte offset 40 places the start 20 UTF-16 characters past the record's beginning.
        // The string constructor reads from there until it meets a zero character.
        return new string((char*)((byte*)activeDevice + 40));
    }

    public unsafe string GetDeviceId()
    {
        return new string((char*)((byte*)activeDevice + 80));
    }

    public unsafe string GetDeviceApi()
    {
        return new string((char*)((byte*)activeDevice + 1636));
    }

    public unsafe string GetDeviceApiUri()
    {
        return new string((char*)((byte*)activeDevice + 2148));
    }

    public unsafe string GetDeviceGuid()
    {
        return new string((char*)((byte*)activeDevice + 1104));
    }

    public unsafe string GetDeviceInstanceId()
    {
        return new string((char*)((byte*)activeDevice + 592));
    }

    public unsafe string GetDeviceIp()
    {
        return new string((char*)((byte*)activeDevice + 12900));
    }

    public unsafe int GetSecurityEnabled()
    {
        // Only the single byte at this offset is tested, so any nonzero value there reports 1.
        if ((activeDevice != null) && (*((byte*)activeDevice + 13452) != 0))
        {
            return 1;
        } else {
            return 0;
        }
    }

    public event EventHandler DeviceRemoval;
    protected void raise_DeviceRemoval(object value0, EventArgs value1)
    {
		// The delegate is copied to a local first, so a handler removed after the null check
		// cannot turn the call into a null invoke.
		EventHandler eventHandler = DeviceRemoval;
		if (eventHandler != null)
		{
			eventHandler(value0, value1);
		}
	}

	public event EventHandler SuspendModeEvent;
    protected void raise_SuspendModeEvent(object value0, EventArgs value1)
    {
		EventHandler eventHandler = SuspendModeEvent;
		if (eventHandler != null)
		{
			eventHandler(value0, value1);
		}
	}
}
}
