#region Using Directives

using System;
using System.Diagnostics;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.LogEngine;

#endregion

namespace Galrotro.BusinessLogic.UiInteraction
{
  #region L2NetworkSearch

  /// <summary>
  /// L2QueryAvailableNetworks (which handles network search).
  /// viewingAvailableNetworks gets TRUE when a network search is requested
  /// and is set to FALSE when the response of a manual network search has been received.
  /// </summary>
  internal class L2QueryAvailableNetworks : IL2QueryAvailableNetworks, IViewingAvailableNetworks
  {
    #region Member Variables

    private static readonly object singletonLock = new object();
    private static L2QueryAvailableNetworks instance = null;
    private readonly IMobileCore mobileCore = null;
    private readonly Logger logger = null;

    private bool viewingAvailableNetworks = false;
    private L2NetworkQueryType type = L2NetworkQueryType.Unspecified;

    #endregion

    #region Constructor

    /// <summary>
    /// Lazily creates the single instance under the lock. Only the first caller's mobileCore is
    /// used; later arguments are ignored.
    /// </summary>
    internal static L2QueryAvailableNetworks GetObject(IMobileCore mobileCore)
    {
      lock (singletonLock)
      {
        if (instance == null)
        {
          instance = new L2QueryAvailableNetworks(mobileCore);
        }

        return instance;
      }
    }

    /// <summary>
    /// Subscribes to the core's search result event for the life of the process; nothing here
    /// unsubscribes.
    /// </summary>
    private L2QueryAvailableNetworks(IMobileCore mobileCore)
    {
      using (new Tracer())
      {
        try
        {
          this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.BusinessLogic);
          this.mobileCore = mobileCore;
          this.mobileCore.OnQueryAvailableNetworks += OnOnQueryAvailableNetworks;
        }
        catch (Exception ex)
        {
          // If GetKnownLogger threw, logger is still null here, so this call throws out of the
          // constructor.
          logger.Log(TraceLevel.Error, ex, "FirstNwSearchTimeout Constructor");
        }
      }
    }

    #endregion

    #region IL2QueryAvailableNetworks

    #region Properties

    /// <summary>
    /// Get if the Available Networks are being queried.
    /// </summary>
    public bool ViewingAvailableNetworks
    {
      get
      {
        return viewingAvailableNetworks;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Starts a query for the available networks.
    /// </summary>
    /// <param name="type">The kind of network query.</param>
    public void QueryAvailableNetworks(L2NetworkQueryType type)
    {
      // The query type is stored so the result handler can tell a manual search from other kinds.
      this.type = type;
      // Set before the core call so the flag is already true if the result arrives synchronously.
      viewingAvailableNetworks = true;
      mobileCore.QueryAvailableNetworks(type);
    }

    /// <summary>
    /// Stops a running query for the available networks.
    /// </summary>
    public void StopQueryAvailableNetworks()
    {
      // Resetting the type to Unspecified means a late result after a stop leaves the flag false.
      this.type = L2NetworkQueryType.Unspecified;
      viewingAvailableNetworks = false;
      this.mobileCore.StopQueryAvailableNetworks();
    }

    #endregion

    #region Events

    /// <summary>
    /// Raised when the result of a network query is available.
    /// </summary>
    public event Action<L2OnQueryAvailableNetworksEventArgs> L2OnQueryAvailableNetworks;

    #endregion

    #endregion

    #region Private Methods

    private void OnOnQueryAvailableNetworks(OnQueryAvailableNetworksEventArgs args)
    {
      try
      {
        // Only a manual search clears the flag when results arrive. For other types it stays true
        // until StopQueryAvailableNetworks.
        if (type == L2NetworkQueryType.Manual)
        {
          viewingAvailableNetworks = false;
        }

        L2OnQueryAvailableNetworksEventArgs l2Args = new L2OnQueryAvailableNetworksEventArgs(args.Networks);
        // Copying the delegate first keeps the null check and the invoke on the same handler list
        // if a subscriber detaches in between.
        Action<L2OnQueryAvailableNetworksEventArgs> handler = L2OnQueryAvailableNetworks;
        if (handler != null)
        {
          handler.Invoke(l2Args);
        }
      }
      catch (Exception ex)
      {
        // Exceptions from subscribers are logged and not passed back to the core's event.
        logger.Log(TraceLevel.Error, ex);
      }
    }

    #endregion Private Methods
  }

  #endregion L2NetworkSearch
}
