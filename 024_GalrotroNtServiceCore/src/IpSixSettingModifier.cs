/*
 * Runs networkConfigurator.ConfigureIpSix for one instance id and enable flag on a background
 * thread, then tells the client it finished. SetIpSix packs the client, instance id and flag into
 * an IpSixData value and starts a thread named "SIP6" on SettingIpSix, which configures and then
 * notifies the client. Any exception there is logged, and the client then gets no notification.
 */
using System;
using System.Threading;

using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.NtService.Core
{
  internal class IpSixSettingModifier
  {
    private readonly Logger logger;
    private readonly IWin32NetcfgxDll networkConfigurator;

    internal void SetIpSix(Client client, Guid instanceId, bool enable)
    {
      var data = new IpSixData
      {
        client = client,
        instanceId = instanceId,
        enable = enable
      };

      // IsBackground keeps this thread from holding the process open, and SetIpSix returns before
      // the configuration has run.
      var thread = new Thread(this.SettingIpSix) { IsBackground = true, Name = "SIP6" };
      thread.Start(data);
    }

    private void SendIpSixSet(Client client)
    {
      client.NotifyAboutSettingIpSixSettingFinished();
    }

    private void WriteErrorMessage(string message)
    {
      logger.Log(System.Diagnostics.TraceLevel.Error, message);
    }

    private void SettingIpSix(object parameter)
    {
      try
      {
        var data = (IpSixData) parameter;
        networkConfigurator.ConfigureIpSix(data.instanceId, data.enable);
        SendIpSixSet(data.client);
      }
      catch(Exception exception)
      {
        WriteErrorMessage(exception.ToString());
      }
    }

    internal IpSixSettingModifier(IWin32NetcfgxDll networkConfigurator)
    {
      this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MachineLog, "IP6MODIFIER");
      this.networkConfigurator = networkConfigurator;
    }

    private struct IpSixData
    {
      public Client client;
      public Guid instanceId;
      public bool enable;
    }
  }
}
