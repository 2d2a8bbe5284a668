/*
 * Model for the Global Wi-Fi feature. It reports whether the feature is allowed, registered and
 * enabled, and holds a timeout in minutes and a shortcut label. It turns function result codes
 * into messages and drives a progress bar. Events report cancel, finish, connection errors and an
 * established connection.
 */
using System;
using System.Collections.Generic;

using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;

namespace Galrotro.Contracts.Model
{
  public interface IGlobalWiFiModel
  {
    event Action<bool> AvailabilityChanged;

    event EventHandler RegisterIsNeeded;

    bool IsGlobalWiFiAllowed
    {
      get;
    }
    bool IsGlobalWiFiRegistered
    {
      get;
    }
    /// <summary>
    /// The text parameter defaults to null, so callers may leave it out.
    /// </summary>
    void ChangeWiFiShorcutLabel( string text = null );
    string GlobalWiFiShortcutName
    {
      get;
    }
    bool IsGlobalWiFiEnabled
    {
      get;
      set;
    }
    int TimeOutMinutes
    {
      get;
      set;
    }
    /// <summary>
    /// Takes the same kind of preventWhenNew argument as IDelayOptionsModel.CreateDelayOptionsList.
    /// </summary>
    IEnumerable<IOption> CreateTimeoutOptionsList( int preventWhenNew );
    void ChangeEnableAsShortcut();
    string SupplyMessage( L2GlobalWifiFunctionResult code );
    void ShowProgessbar( string message, string header );
    void RemoveProgessbar();
    string GlobalWiFiUrl
    {
      get;
    }
    bool GlobalWiFiSku
    {
      get;
    }
    event Action<string> OnConnectionError;
    void CheckInternetConnectionIsEstablished();
    event EventHandler OnInternetConnectionEstablished;
    event EventHandler ProgressbarCanceled;

    event Action<bool> ProgressbarFinished;
  }
}
