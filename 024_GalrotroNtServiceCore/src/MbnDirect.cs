/*
 * Unblocks PIN1 of a mobile broadband device with a PUK and a new PIN. It returns null on success
 * or an error text, and sets isSuccessful as an out flag. It derives from MarshalByRefObject
 * because PinUnblocker creates it in a separate AppDomain by TypeFullName and calls it there. The
 * device comes from the current interfaces: with an empty imei the first one in blocked ready
 * state, otherwise the first whose capability deviceID equals imei.
 */
using MbnApi;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;


namespace Galrotro.NtService.Core
{
  internal class MbnDirect : System.MarshalByRefObject
  {
    internal const string TypeFullName = "Galrotro.NtService.Core.MbnDirect";
    
    internal string UnblockPin(string imei, string puk, string newPin, out bool isSuccessful)
    {
      try
      {
        var manager = (IMbnInterfaceManager)(MbnInterfaceManager)System.Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new System.Guid("BDFEE05B-4418-11DD-90ED-001C257CCFF1")));
        if (manager == null)
        {
          isSuccessful = false;
          return "null MBN interface manager";
        }

        var mbnInterfaces = manager.GetInterfaces() as IMbnInterface[];
        if (mbnInterfaces == null)
        {
          isSuccessful = false;
          return "null MBN interfaces";
        }
        
        bool imeiEmpty = string.IsNullOrEmpty(imei);
        IMbnPinManager pinManager = null;
        foreach (var mbnInterface in mbnInterfaces)
        {
          if (mbnInterface != null)
          {
            if (imeiEmpty)
            {
              var state = mbnInterface.GetReadyState();
              if (state != MBN_READY_STATE.MBN_READY_STATE_DEVICE_BLOCKED)
              {
                continue;
              }
            }
            else
            {
              var caps = mbnInterface.GetInterfaceCapability();
              var deviceId = caps.deviceID;
              if (string.IsNullOrEmpty(deviceId) || deviceId != imei)
                continue;
            }

            // If the chosen interface doesn't implement IMbnPinManager, pinManager stays null and
            // the loop still ends here, so later interfaces aren't tried.
            pinManager = mbnInterface as IMbnPinManager;
            break;
          }
        }

        if (pinManager == null)
        {
          isSuccessful = false;
          return "null MBN PIN manager";
        }

        const MBN_PIN_TYPE pinType = MBN_PIN_TYPE.MBN_PIN_TYPE_PIN1;
        var pin = pinManager.GetPin(pinType);
        if (pin == null)
        {
          isSuccessful = false;
          return "null MBN PIN";
        }

        uint requestID;
        // Success here means Unblock returned without throwing; requestID is not used afterwards.
        pin.Unblock(puk, newPin, out requestID);
        isSuccessful = true;
        return null;
      }
      catch (System.Exception e)
      {
        // Any exception becomes the returned text, so the caller gets a string instead of an
        // exception.
        isSuccessful = false;
        return e.ToString();
      }
    }
  }
}
