/*
 * A WinForms control that shows one connection from a list of main connections through an inner
 * PreferredConnectionControl, which stays hidden until a non-null list is set. Setting
 * MainConnections removes the handlers on the previous list and subscribes ConnectionChanged to
 * every new connection. It then displays the selected connection, or the first one if none is
 * selected, and shows an error for an empty list. Later change events refresh the inner control
 * only for the selected or currently displayed connection. The view's events are forwarded to the
 * inner control, so handlers are stored there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.View.Shared;


namespace Galrotro.View.PreferredConnection
{
    /// <summary>
    /// This view will be used in both the PreferredConnNet and the DualModeConnNet.
    /// </summary>
    sealed class PreferredConnectionView : UserControl, IPreferredConnectionView
    {
        IEnumerable<IMainConnection> mainConnections;

		/// <summary>
		/// Created hidden in InitializeComponent; OnMainConnectionsChanged makes it visible once a
		/// non-null list has been applied.
		/// </summary>
		PreferredConnectionControl preferredConnectionControl;

        readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.ViewLayer);
        

        public PreferredConnectionView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            preferredConnectionControl = new PreferredConnectionControl();
            preferredConnectionControl.Visible = false;

            SuspendLayout();
            
            BackColor = Appearance.ControlBackColor;
            Size = new System.Drawing.Size(534, 143);
            Controls.Add(preferredConnectionControl);

            ResumeLayout();
        }

        #region IStandardView Members

        /// <summary>
        /// Add and remove go straight to the inner control, so subscribers are held by it rather
        /// than by this view.
        /// </summary>
        public event EventHandler<GenericEventArgs<ServiceType>> ShowAvailableNetworks
        {
            add { preferredConnectionControl.ShowAvailableNetworks += value; }
            remove { preferredConnectionControl.ShowAvailableNetworks -= value; }
        }
        
        public event EventHandler<GenericEventArgs<IMainConnection>> UnlockSim
        {
            add { preferredConnectionControl.UnlockSim += value; }
            remove { preferredConnectionControl.UnlockSim -= value; }
        }
        
        public event EventHandler<GenericEventArgs<IMainConnection>> UnlockDevice
        {
            add { preferredConnectionControl.UnlockDevice += value; }
            remove { preferredConnectionControl.UnlockDevice -= value; }
        }

        public UserControl UserControl
        {
            get { return this; }
        }

        public IEnumerable<IMainConnection> MainConnections
        {
            get
            {
                return mainConnections;
            }
            set
            {
                // The getter returns the last non-null list. Assigning null only unsubscribes from
                // the current connections and keeps the stored list.
                OnMainConnectionsChanged(value);
            }
        }

        #endregion

        public void Init()
        {
        }

        public void ShowCurrentAbcState(string abcStatusDescription)
        {
            preferredConnectionControl.UpdateAbcStatus(abcStatusDescription);
        }

        /// <summary>
        /// Worked example: for the list [LAN not selected, WLAN selected], first becomes LAN, WLAN
        /// is shown and selectedFound is true, so no fallback runs. For an empty list,
        /// UpdateView(null) runs and then ShowErrorMessage.
        /// </summary>
        void OnMainConnectionsChanged(IEnumerable<IMainConnection> newValue)
        {
            logger.Log(TraceLevel.Verbose, "GPI OnMainConnectionsChanged");
            // Runs before the null check. Old connections then stop calling ConnectionChanged, and
            // a connection present in both lists is not subscribed twice.
            UnregisterEvents();

            if(newValue == null)
            {
                return;
            }

            mainConnections = newValue;

            IMainConnection first = null;
            bool selectedFound = false;
            foreach (var connection in mainConnections)
            {
                logger.Log(TraceLevel.Verbose, "GPI Connection:{0}", connection.ServiceMode);
                if (first == null)
                {
                    logger.Log(TraceLevel.Verbose, "GPI first:{0}", connection.ServiceMode);
                    first = connection;
                }
                // Every selected connection calls UpdateView, so if several are selected the last
                // one in enumeration order stays displayed.
                if(connection.IsSelected)
                {
                    logger.Log(TraceLevel.Verbose, "GPI selected:{0}", connection.ServiceMode);
                    selectedFound = connection.IsSelected;
                    preferredConnectionControl.UpdateView(connection);
                }

                connection.MainConnectionChanged += ConnectionChanged;
            }
            // For an empty list first is still null, so UpdateView receives null here just before
            // the error message.
            if (!selectedFound)
            {
                preferredConnectionControl.UpdateView(first);
            }
            if (first == null)
            {
                preferredConnectionControl.ShowErrorMessage();
            }

            preferredConnectionControl.Visible = true;
        }

        void UnregisterEvents()
        {
            if(mainConnections == null)
            {
                return;
            }

            foreach (var connection in mainConnections)
            {
                connection.MainConnectionChanged -= ConnectionChanged;
            }
        }

        /// <summary>
        /// Changes to connections that are neither selected nor currently shown are ignored. A
        /// connection that becomes selected replaces the one on display.
        /// </summary>
        void ConnectionChanged(object sender, ConnectionEventArgs e)
        {
            if(e == null || e.Connection == null)
            {
                return;
            }

            if(e.Connection.IsSelected || e.Connection == preferredConnectionControl.MainConnection)
            {
                preferredConnectionControl.UpdateView(e.Connection);
            }
        }

        #region IView Members

        /// <summary>
        /// Explicit IView members map straight onto the control's own Visible and Enabled
        /// properties.
        /// </summary>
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

        #endregion
    }
}
