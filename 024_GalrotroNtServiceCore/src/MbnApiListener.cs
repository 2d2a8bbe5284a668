/*
 * Subscribes to Mobile Broadband interface arrival and removal callbacks through a COM connection
 * point and re-raises each one as a Changed event carrying an MbnInterfaceChangeInfo. Start
 * creates the interface manager, finds the connection point for IMbnInterfaceManagerEvents,
 * advises this object and keeps the returned cookie. Stop creates a manager again, unadvises with
 * that cookie and resets it to zero, so Stop needs a successful Start before it. The COM callbacks
 * funnel into OnInterfaceChange, which parses the interface id into a Guid and hands the event to
 * the delegate handler. GetInterfaces separately lists the Guids of the interfaces present now.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Threading;
using MbnApi;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using Galrotro.Base.Factory;

namespace Galrotro.NtService.Core
{
  internal class MbnApiListener : IMbnInterfaceManagerEvents
  {
    /// <summary>
    /// IID of the event interface, used as the FindConnectionPoint key in both Start and Stop.
    /// </summary>
    private static readonly Guid connectionPointGuid = typeof(IMbnInterfaceManagerEvents).GUID;
    private readonly Logger logger;
    private readonly IL0DelegateHandler delegateHandler;

    /// <summary>
    /// Advise cookie, where zero means not subscribed; Stop checks it before unadvising.
    /// </summary>
    private uint cookie;
    /// <summary>
    /// Handler chain behind Changed, replaced as a whole by the add and remove accessors.
    /// </summary>
    private Action<MbnInterfaceChangeInfo> changed;

    public void OnInterfaceArrival(IMbnInterface newInterface)
    {
      OnInterfaceChange(newInterface, true);
    }

    public void OnInterfaceRemoval(IMbnInterface oldInterface)
    {
      OnInterfaceChange(oldInterface, false);
    }

    /// <summary>
    /// Each accessor reads the chain, builds a combined or reduced copy, and stores it with
    /// CompareExchange only if the field still holds what was read. If another thread changed it in
    /// between, the loop retries with the newer value, so a concurrent add or remove is not lost.
    /// </summary>
    internal event Action<MbnInterfaceChangeInfo> Changed
    {
      add
      {
        Action<MbnInterfaceChangeInfo> orig;
        Action<MbnInterfaceChangeInfo> temp;
        orig = this.changed;
        do
        {
          temp = orig;
          Action<MbnInterfaceChangeInfo> ev =
                  (Action<MbnInterfaceChangeInfo>)(Delegate.Combine(temp, value));
          orig = Interlocked.CompareExchange(ref changed, ev, temp);
        } while (orig != temp);
      }

      remove
      {
        Action<MbnInterfaceChangeInfo> orig;
        Action<MbnInterfaceChangeInfo> temp;
        orig = this.changed;
        do
        {
          temp = orig;
          Action<MbnInterfaceChangeInfo> ev =
                  (Action<MbnInterfaceChangeInfo>)(Delegate.Remove(temp, value));
          orig = Interlocked.CompareExchange(ref changed, ev, temp);
        } while (orig != temp);
      }
    }

    /// <summary>
    /// Logs and returns false when no manager, no connection point or a zero cookie is obtained.
    /// Activation exceptions other than PlatformNotSupportedException propagate to the caller.
    /// </summary>
    internal bool Start()
    {
      MbnInterfaceManager manager;
      // Mono has no COM activation (PlatformNotSupportedException): the service then runs without the MBN manager.
      try { manager = (MbnInterfaceManager)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("BDFEE05B-4418-11DD-90ED-001C257CCFF1"))); }
      catch (PlatformNotSupportedException) { manager = null; }
      if (manager == null)
      {
        LogError("MbnApiListener.Start: no MBN interface manager");
        return false;
      }

      Guid guid = connectionPointGuid;
      IConnectionPoint connectionPoint;
      ((IConnectionPointContainer)manager).FindConnectionPoint(ref guid, out connectionPoint);
      if (connectionPoint == null)
      {
        LogError("MbnApiListener.Start: no MBN connection point");
        return false;
      }

      // Registers this object as the sink, so COM calls OnInterfaceArrival and OnInterfaceRemoval
      // until Unadvise.
      connectionPoint.Advise(this, out cookie);
      if (cookie == 0)
      {
        LogError("MbnApiListener.Start: no MBN cookie");
        return false;
      }

      return true;
    }

    internal bool Stop()
    {
      if (cookie == 0)
      {
        LogError("MbnApiListener.Stop: no MBN cookie");
        return false;
      }

      // A fresh manager instance is created here, and the connection point found on it unadvises
      // the cookie that Start stored.
      var manager = (MbnInterfaceManager)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("BDFEE05B-4418-11DD-90ED-001C257CCFF1")));
      if (manager == null)
      {
        LogError("MbnApiListener.Stop: no MBN interface manager");
        return false;
      }

      Guid guid = connectionPointGuid;
      IConnectionPoint connectionPoint;
      ((IConnectionPointContainer)manager).FindConnectionPoint(ref guid, out connectionPoint);
      if (connectionPoint == null)
      {
        LogError("MbnApiListener.Stop: no MBN connection point");
        return false;
      }

      connectionPoint.Unadvise(cookie);
      // After the reset, a second Stop logs and returns false instead of unadvising again.
      cookie = 0;
      return true;
    }

    /// <summary>
    /// Clears the caller's list before any check, so every false result leaves it empty. Interfaces
    /// whose id can't be parsed are skipped, so the list can be shorter than the interface array
    /// while the result is still true.
    /// </summary>
    internal bool GetInterfaces(IList<Guid> interfaceGuids)
    {
      if (interfaceGuids == null)
      {
        throw new ArgumentNullException("interfaceGuids");
      }

      interfaceGuids.Clear();
      Guid interfaceGuid;
      
      IMbnInterfaceManager mgr;
      // Mono has no COM activation (PlatformNotSupportedException): see Start.
      try { mgr = (MbnInterfaceManager)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("BDFEE05B-4418-11DD-90ED-001C257CCFF1"))); }
      catch (PlatformNotSupportedException) { mgr = null; }
      if (mgr == null)
      {
        LogError("MbnApiListener.GetInterfaces: no MBN interface manager");
        return false;
      }

      object interfaces = null;
      try
      {
        interfaces = mgr.GetInterfaces();
      }
      catch (Exception)
      {
        LogInfo("MbnApiListener.GetInterfaces: exception in IMbnInterfaceManager.GetInterfaces");
        return false;
      }

      // A result that isn't an IMbnInterface array is treated as no interfaces.
      var iface = interfaces as IMbnInterface[];
      if (iface == null)
      {
        LogError("MbnApiListener.GetInterfaces: no MBN interfaces");
        return false;
      }

      foreach (var mbnIface in iface)
      {
        bool success = ExtractGuidFromMbnInterface(mbnIface, out interfaceGuid);
        if (success)
          interfaceGuids.Add(interfaceGuid);
      }

      return true;
    }

    private void OnInterfaceChange(IMbnInterface changedInterface, bool isArrival)
    {
      // Time taken when the callback arrives, before id parsing and dispatch.
      var timeStamp = DateTime.Now;
      Guid interfaceGuid;

      bool success = ExtractGuidFromMbnInterface(changedInterface, out interfaceGuid);
      if (!success) return;

      SendInterfaceChangeEvent(timeStamp, isArrival, interfaceGuid);
    }

    private void SendInterfaceChangeEvent(DateTime timestamp, bool isArrival, Guid interfaceGuid)
    {
      var info = new MbnInterfaceChangeInfo(timestamp, isArrival, interfaceGuid);
      // this.changed is read once and passed as it stands, which is null when nobody has
      // subscribed.
      this.delegateHandler.AsyncInvoke(this.changed, info);
    }

    private void LogInfo(string message)
    {
      logger.Log(System.Diagnostics.TraceLevel.Info, message);
    }

    private void LogError(string message)
    {
      logger.Log(System.Diagnostics.TraceLevel.Error, message);
    }

    private void LogException(Exception ex)
    {
      logger.Log(System.Diagnostics.TraceLevel.Error, ex);
    }

    /// <summary>
    /// Yields false and Guid.Empty for a null interface, a null or empty InterfaceID, or an id the
    /// Guid constructor rejects. For example, "not-a-guid" throws FormatException, which is logged.
    /// </summary>
    private bool ExtractGuidFromMbnInterface(IMbnInterface mbnInterface, out Guid mbnInterfaceGuid)
    {
      mbnInterfaceGuid = Guid.Empty;
      if (mbnInterface == null)
      {
        LogError("MbnApiListener.ExtractGuidFromMbnInterface: mbnInterface is null");
        return false;
      }

      string interfaceId = mbnInterface.InterfaceID;
      if (String.IsNullOrEmpty(interfaceId))
      {
        LogError("MbnApiListener.ExtractGuidFromMbnInterface: interfaceId is null or empty");
        return false;
      }

      try
      {
        mbnInterfaceGuid = new Guid(interfaceId);
        return true;
      }
      catch (Exception ex)
      {
        LogException(ex);
        return false;
      }
    }

    internal MbnApiListener(IL0DelegateHandler handler)
    {
      this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MachineLog, "MBN");
      this.cookie = default(uint);
      this.delegateHandler = handler;
    }
  }
}
