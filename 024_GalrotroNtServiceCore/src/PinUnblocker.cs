/*
 * Runs a PIN unblock request on a background thread named "UNPI" and reports the outcome to the
 * client. UnblockPin reverses the character order of the PUK and the new PIN. The thread then
 * creates a new AppDomain and instantiates MbnDirect there from this assembly. It calls
 * MbnDirect.UnblockPin, unloads the domain, logs any returned error text and notifies the client
 * with the success flag.
 */
using System.Reflection;
using System.Text;
using System.Threading;

using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.NtService.Core
{
  internal class PinUnblocker
  {
    private readonly Logger logger;
    private readonly string executingAssemblyFullName;

    internal void UnblockPin(Client client, IL0UnblockingPinInfo info)
    {
      // A null info is only logged; no thread starts and the client gets no notification.
      if (info == null)
      {
        logger.Log(System.Diagnostics.TraceLevel.Error, "Information parsing was not successful");
        return;
      }
      
      var data = new PinUnblockData
      {
        client = client,
        imei = info.Imei,
        puk = ReorderPinOrPuk(info.Puk),
        newPin = ReorderPinOrPuk(info.NewPin)
      };

      var thread = new Thread(this.UnblockingPin) { IsBackground = true, Name = "UNPI" };
      thread.Start(data);
    }

    /// <summary>
    /// Reverses the string, so "1234" becomes "4321". An empty string stays empty, and a null one
    /// throws on Length on the caller's thread.
    /// </summary>
    private string ReorderPinOrPuk(string original)
    {
      int length = original.Length;
      var result = new StringBuilder(length);
      for (int i = 0; i < length; i++)
      {
        result.Append(original[length - i - 1]);
      }
      return result.ToString();
    }
    
    private void SendPinUnblocked(Client client, bool isSuccessful)
    {
      client.NotifyAboutUnblockingPinFinished(isSuccessful);
    }

    private void WriteErrorMessage(string message)
    {
      logger.Log(System.Diagnostics.TraceLevel.Error, message);
    }

    private void UnblockingPin(object parameter)
    {
      try
      {
        var data = (PinUnblockData)parameter;
        var domain = System.AppDomain.CreateDomain("Galrotro.NtService.Core.MbnDirect");
        var mbnDirect = (MbnDirect)domain.CreateInstanceAndUnwrap(executingAssemblyFullName, MbnDirect.TypeFullName);
        bool isUnblocked;
        string result = mbnDirect.UnblockPin(data.imei, data.puk, data.newPin, out isUnblocked);
        // Unloaded before the result is handled. If anything above throws, the catch only logs and
        // the client isn't notified.
        System.AppDomain.Unload(domain);
        if (result != null)
        {
          WriteErrorMessage(string.Format("UnblockPin: {0}", result));
        }
        SendPinUnblocked(data.client, isUnblocked);
      }
      catch (System.Exception e)
      {
        WriteErrorMessage(e.ToString());
      }
    }

    internal PinUnblocker()
    {
      this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MachineLog, "UNBLOCKER");
      // Full name of this assembly, which CreateInstanceAndUnwrap needs to load MbnDirect into the
      // new domain.
      this.executingAssemblyFullName = Assembly.GetExecutingAssembly().FullName;
    }

    private struct PinUnblockData
    {
      public Client client;
      public string imei;
      public string puk;
      public string newPin;
    }
  }
}
