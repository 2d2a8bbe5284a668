/*
 * Applies routing table create, delete and modify commands through the IP helper wrapper and
 * reports the result to the client. Initialize sets the static state and Deinitialize clears it,
 * and PerformRoutingTableActions refuses work while it is cleared. Commands run in order and the
 * first failure stops the rest, while commands already applied stay in place. The client receives
 * the error text, or null together with success.
 */
using System.Collections.Generic;
using System.Diagnostics;

using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.LogEngine;

namespace Galrotro.NtService.Core
{
  internal static class RoutingManager
  {
    private static Logger logger;
    private static bool routingManagerEnabled;
    private static IWin32IphlpapiDll ipHelperApi;

    internal static void Initialize()
    {
      logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MachineLog, "ROUTING");
      routingManagerEnabled = true;
      ipHelperApi = BaseFactory.GetInstanceOf<IWin32IphlpapiDll>();
    }

    internal static void Deinitialize()
    {
      routingManagerEnabled = false;
      ipHelperApi = null;
      logger = null;
    }

    internal static void PerformRoutingTableActions(Client client, IEnumerable<IL0RoutingTableCommand> commands)
    {
      // Before Initialize or after Deinitialize this only logs and returns, so the client isn't
      // notified. After Deinitialize the logger is null, and WriteErrorMessage swallows that
      // failure.
      if (!routingManagerEnabled)
      {
        WriteErrorMessage("routingManagerEnabled");
        return;
      }

      string errorMessage = PerformRoutingChanges(commands);
      bool isSuccessful = errorMessage == null;
      client.NotifyAboutChangingRoutingTableFinished(isSuccessful, errorMessage);
    }

    private static string PerformRoutingChanges(IEnumerable<IL0RoutingTableCommand> routingCommands)
    {
      // A null command list fails with a fixed message that the client receives as errorMessage.
      if (routingCommands == null)
      {
        WriteErrorMessage("PerformRoutingChanges");
        return "file not loaded and parsed";
      }

      string errorMessage = null;
      foreach (var command in routingCommands)
      {
        switch (command.Type)
        {
          case L0RoutingTableCommandType.Create:
            errorMessage = CreateEntry(command.IpNetworkRoute);
            break;
          case L0RoutingTableCommandType.Delete:
            errorMessage = DeleteEntry(command.IpNetworkRoute);
            break;
          case L0RoutingTableCommandType.Modify:
            errorMessage = ModifyEntry(command.IpNetworkRoute);
            break;
          // Unknown command types are skipped. errorMessage then still holds null from the
          // previous step, so the loop continues.
          default:
            break;
        }

        if (errorMessage != null)
        {
          WriteErrorMessage(errorMessage);
          return errorMessage;
        }
      }

      return null;
    }

    /// <summary>
    /// Each entry helper turns the wrapper's bool into null on success or a short fixed error text.
    /// </summary>
    private static string CreateEntry(IWin32MibIpforwardrow forwardRow)
    {
      bool succeeded = ipHelperApi.CliCreateIpForwardEntry(forwardRow);  
      if (succeeded)
        return null;
      return "create error";
    }

    private static string DeleteEntry(IWin32MibIpforwardrow forwardRow)
    {
      bool succeeded = ipHelperApi.CliDeleteIpForwardEntry(forwardRow);  
      if (succeeded)
        return null;
      return "delete error";
    }

    private static string ModifyEntry(IWin32MibIpforwardrow forwardRow)
    {
      bool succeeded = ipHelperApi.CliSetIpForwardEntry(forwardRow); 
      if (succeeded)
        return null;
      return "modify error";
    }

    private static void WriteInfoMessage(string message)
    {
      try
      {
        logger.Log(TraceLevel.Info, message);
      }
      catch
      {}
    }

    /// <summary>
    /// Logging failures are swallowed, including a null logger after Deinitialize.
    /// </summary>
    private static void WriteErrorMessage(string message)
    {
      try
      {
        logger.Log(TraceLevel.Error, message);
      }
      catch
      {}
    }
  }
}
