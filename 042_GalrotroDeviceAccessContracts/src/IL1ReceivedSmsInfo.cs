/*
 * A received SMS: text, sender, service centre timestamp and message class, plus device indexes
 * filled into a list the caller supplies.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.DeviceAccess.Contracts
{
    /// <summary>
    /// None is 0, so an unset class reads as None rather than Class0.
    /// </summary>
    public enum L1SmsMessageClass
    {
        None,
        Class0,
        Class1,
        Class2,
        Class3,
    }
       
    public interface IL1ReceivedSmsInfo
    {
        void GetDeviceIndexes(IList<Int32> deviceIndexes); 
        String MessageText { get; }
        String SenderNumber { get; }
        DateTime TpServiceCentreTimeStamp { get; }
        L1SmsMessageClass MsgClass { get; }
    }
}
