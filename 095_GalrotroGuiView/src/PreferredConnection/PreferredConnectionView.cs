/*
 * A WinForms control that wraps one PreferredConnectionControl and passes its events straight
 * through to it. Setting MainConnections first detaches ConnectionChanged from the previous list.
 * It then stores the new list, shows the selected connection (or the first one when none is
 * selected) and subscribes ConnectionChanged to every connection. After that, a change event
 * refreshes the display only when it concerns a selected connection or the one already shown. The
 * inner control is created hidden and becomes visible once a non-null list has been applied.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.LogEngine;
using Galrotro.View.Shared;
using Appearance = Galrotro.View.Shared.Appearance;

namespace Galrotro.Gui.View.PreferredConnection
{
  internal sealed class PreferredConnectionView : UserControl, IPreferredConnectionView
  {
    private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GUI);
    private IEnumerable<IMainConnection> mainConnections;
    private PreferredConnectionControl preferredConnectionControl;
    private readonly IManagedToolTipLogicModel managedToolTip;
    private IDisplayResolution displayResolutionProvider;

    internal PreferredConnectionView(IDisplayResolution displayResolutionProvider,
      IManagedToolTipLogicModel managedToolTip)
    {
      this.displayResolutionProvider = displayResolutionProvider;
      this.managedToolTip = managedToolTip;
      InitializeComponent();
    }

    /// <summary>
    /// The add and remove accessors forward to the inner control, so handlers are stored in its
    /// event lists. This requires preferredConnectionControl to exist before anyone subscribes,
    /// which the constructor ensures by calling InitializeComponent.
    /// </summary>
    public event Action<ServiceType> ShowAvailableNetworks
    {
      add { preferredConnectionControl.ShowAvailableNetworks += value; }
      remove { preferredConnectionControl.ShowAvailableNetworks -= value; }
    }

    public event Action<IMainConnection> UnlockSim
    {
      add { preferredConnectionControl.UnlockSim += value; }
      remove { preferredConnectionControl.UnlockSim -= value; }
    }

    public event Action<IMainConnection> UnlockDevice
    {
      add { preferredConnectionControl.UnlockDevice += value; }
      remove { preferredConnectionControl.UnlockDevice -= value; }
    }

    public event Action CallNotifier
    {
      add { preferredConnectionControl.CallNotifier += value; }
      remove { preferredConnectionControl.CallNotifier -= value; }
    }

    public UserControl UserControl
    {
      get { return this; }
    }

    public IEnumerable<IMainConnection> MainConnections
    {
      get { return mainConnections; }
      // The field is not assigned directly. On null, OnMainConnectionsChanged detaches the old
      // list's handlers but leaves that list in mainConnections and does not change the control's
      // visibility.
      set { OnMainConnectionsChanged(value); }
    }

    bool IView.Visible
    {
      get { return Visible; }
      set { Visible = value; }
    }

    bool IView.Enabled
    {
      get { return Enabled; }
      set { Enabled = value; }
    }

    /// <summary>
    /// The inner control starts with Visible false and is shown only at the end of
    /// OnMainConnectionsChanged.
    /// </summary>
    private void InitializeComponent()
    {
      preferredConnectionControl = new PreferredConnectionControl(displayResolutionProvider, managedToolTip)
                                   {
                                     Visible = false
                                   };

      SuspendLayout();
      BackColor = Appearance.ControlBackColor;
      Size = new System.Drawing.Size(534, 143);
      Controls.Add(preferredConnectionControl);
      ResumeLayout();
    }

    public void Init()
    {
    }

    public void ShowCurrentAbcState(string abcStatusDescription)
    {
      preferredConnectionControl.UpdateAbcStatus(abcStatusDescription);
    }

    private void OnMainConnectionsChanged(IEnumerable<IMainConnection> newValue)
    {
      logger.Log(System.Diagnostics.TraceLevel.Verbose, "GPI OnMainConnectionsChanged");
      // This must run before mainConnections is replaced, because UnregisterEvents walks the list
      // currently stored in that field.
      UnregisterEvents();
      if (newValue == null)
      {
        return;
      }
      mainConnections = newValue;
      bool gotCurrentConnection = false;
      IMainConnection first = null;
      // For example, with the list [A, B selected, C], first becomes A, UpdateView(B) is called,
      // and all three connections get ConnectionChanged. If several connections are selected,
      // UpdateView is called for each of them in list order.
      foreach (var connection in mainConnections)
      {
        logger.Log(System.Diagnostics.TraceLevel.Verbose, "GPI Connection:{0}", connection.ServiceMode);
        if (first == null)
        {
          logger.Log(System.Diagnostics.TraceLevel.Verbose, "GPI first:{0}", connection.ServiceMode);
          first = connection;
        }
        if (connection.IsSelected)
        {
          logger.Log(System.Diagnostics.TraceLevel.Verbose, "GPI selected:{0}", connection.ServiceMode);
          gotCurrentConnection = connection.IsSelected;
          preferredConnectionControl.UpdateView(connection);
        }
        connection.MainConnectionChanged += ConnectionChanged;
      }
      // When nothing is selected, the first connection is shown. With an empty list, first is
      // null, so UpdateView(null) runs and then the error message is shown.
      if (!gotCurrentConnection)
      {
        preferredConnectionControl.UpdateView(first);
      }
      if (first == null)
      {
        preferredConnectionControl.ShowErrorMessage();
      }
      preferredConnectionControl.Visible = true;
    }

    private void UnregisterEvents()
    {
      if (mainConnections == null)
      {
        return;
      }
      foreach (var connection in mainConnections)
      {
        connection.MainConnectionChanged -= ConnectionChanged;
      }
    }

    private void ConnectionChanged(IMainConnection connection)
    {
      if (connection == null)
      {
        return;
      }
      // Changes to connections that are neither selected nor currently displayed are ignored.
      if (connection.IsSelected || connection == preferredConnectionControl.MainConnection)
      {
        preferredConnectionControl.UpdateView(connection);
      }
    }
  }
}
