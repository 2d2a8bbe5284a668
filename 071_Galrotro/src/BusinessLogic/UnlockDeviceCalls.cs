using System;
using System.Diagnostics;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.BusinessLogic
{
  /// <summary>
  /// Exposes methods and events needed in context with UiInteraction.
  /// This exposed subset of methods (here for pin and puk...) should be implemented with less hardware dependency,
  /// by just propagating this to the Access or Core infrastructure.
  /// </summary>
  internal class UnlockDeviceCalls : IUnlockDeviceCalls
  {
    #region Constants and Variables

    /// <summary>
    /// Bit mask of the change kinds that can end an unlock dialog; all other notifications return
    /// at once.
    /// </summary>
    private const L1MobileDeviceAccessChange RelevantChange = (L1MobileDeviceAccessChange)594;

    private readonly Logger logger = null;
    private readonly IMobileCore mobileCore;

    #endregion

    #region Constructor

    internal UnlockDeviceCalls(IMobileCore mobileCore)
    {
      if (mobileCore == null)
      {
        throw new ArgumentNullException("mobileCore");
      }

      logger = LoggerProvider.GetKnownLogger(KnownLoggerType.BusinessLogic);
      this.mobileCore = mobileCore;

      this.mobileCore.InfoChanged += OnInfoChanged;
    }

    #endregion

    #region Events

    /// <summary>
    /// Requests the display of a progress indicator.
    /// </summary>
    public event MisaliaAction OnShowProgressbar;

    /// <summary>
    /// Requests an existing progress indicator to be hidden.
    /// </summary>
    public event MisaliaAction OnRemoveProgressbar;

    /// <summary>
    /// Requests all custom controls and dialogs to be closed.
    /// </summary>
    internal event MisaliaAction OnAbortSimUnlockDialogs;

    #endregion Events

    #region Private Methods

    private void OnInfoChanged(L1MobileDeviceAccessChange change)
    {
      try
      {
        if ((change & (RelevantChange)) == L1MobileDeviceAccessChange.None)
        {
          return; // We're not interested - leave right here
        }

        IL1MobileDeviceInfo info = mobileCore.DeviceInfo;
        L1SimStatus simStatus = mobileCore.SimStatus;
        // Dialogs stay open only while both the device status and the SIM status still ask for a
        // PIN or PUK. Any other combination, including a null DeviceInfo, closes them.
        if ((info != null) &&
            ((info.Status == L1DeviceStatus.SimPin) ||
             (info.Status == L1DeviceStatus.SimPuk)))
        {
          if ((simStatus == L1SimStatus.PinRequired) ||
              (simStatus == L1SimStatus.PukRequired))
          {
            return; // Anyway we need to be in a state where a user can input his pin or puk
            // no further information allows to abort the unlock dialogs
          }
        }

        // Dialogs are closed first, then the progress indicator, so no indicator stays up without
        // its dialog.
        TriggerOnAbortSimUnlockDialogs();
        TriggerOnRemoveProgressbar();
      }
      catch (Exception ex)
      {
        logger.Log(TraceLevel.Error, ex);
      }
    }

    private void TriggerOnAbortSimUnlockDialogs()
    {
      if (OnAbortSimUnlockDialogs != null)
      {
        OnAbortSimUnlockDialogs();
      }
    }

    private void TriggerOnRemoveProgressbar()
    {
      if (OnRemoveProgressbar != null)
      {
        OnRemoveProgressbar();
      }
    }


    /// <summary>
    /// For the D141 setup type the progress indicator is never shown, even when subscribers exist.
    /// </summary>
    private void TriggerOnShowProgressbar()
    {
      if (OnShowProgressbar != null)
      {

        //Client should not show any progress for the PIN D141 V0 
        if (Base.Factory.BaseFactory.GetInstanceOf<Base.Contracts.IProductData>().Started == Base.Contracts.SetupType.D141)
          return;

        OnShowProgressbar();
      }
    }

    private void EnterPukInThreadPool(string puk, string pin)
    {
      try
      {
        // Removes any indicator left over before the PUK goes to the device. No new one is shown
        // for PUK entry.
        TriggerOnRemoveProgressbar();

        // Only a fixed text is logged so the PUK and PIN values stay out of the log.
        logger.Log(TraceLevel.Info, "EnterPuk xxxx");

        mobileCore.EnterPuk(puk, pin);
      }
      catch (Exception ex)
      {
        logger.Log(TraceLevel.Error, ex);
      }
    }

    #endregion

    internal void EnterPin()
    {
      try
      {
        // Removes any earlier indicator before showing a new one, so at most one is requested per
        // entry.
        TriggerOnRemoveProgressbar();

        mobileCore.EnterPin();

        TriggerOnShowProgressbar();
      }
      catch (Exception ex)
      {
        // rethrow results in an hang up of MVC-UI
        logger.Log(TraceLevel.Error, ex);
      }
    }

    internal void EnterPin(string pin, bool pinShouldBeSaved)
    {
      try
      {
        TriggerOnRemoveProgressbar();

        mobileCore.EnterPin(pin, pinShouldBeSaved);

        TriggerOnShowProgressbar();
      }
      catch (Exception ex)
      {
        // rethrow results in an hang up of MVC-UI
        logger.Log(TraceLevel.Error, ex);
      }
    }

    /// <summary>
    /// Runs on a pool thread, so the caller returns before the PUK is sent. Errors are only logged
    /// there.
    /// </summary>
    internal void EnterPuk(string puk, string pin)
    {
      ThreadPool.QueueUserWorkItem(param => EnterPukInThreadPool(puk, pin));
    }
  }
}
