/*
 * A device interface made of child interfaces. GetChildren fills a list the caller supplies rather
 * than returning a new one.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.DeviceAccess.Contracts
{
    public interface IL1CompositeDevice : IL1DeviceInterface
    {               
        String Manufacturer { get; }
        String Reference { get; }

        Boolean IsMbnDevice { get; }   

        void GetChildren(IList<IL1DeviceInterface> deviceInterfaces);
    }
}
