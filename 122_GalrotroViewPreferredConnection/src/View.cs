/*
 * Hosts a hidden PreferredConnectionControl and forwards its ShowAvailableNetworks and UnlockSim
 * events to the view's subscribers. Assigning MainConnections detaches handlers from the previous
 * list and stores the new one. It then passes the chosen connection to the inner control: each
 * selected connection, or else the first. It subscribes to every connection's change event and
 * finally makes the inner control visible. Later change notifications refresh the inner control
 * only for a selected connection or the one it currently holds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.View.Shared;

namespace Galrotro.View.PreferredConnection
{
	internal sealed class View : UserControl, IPreferredConnectionView
	{
		private IEnumerable<IMainConnection> mainConnections;
        private PreferredConnectionControl preferredConnectionControl;
        
        /// <summary>
        /// Subscribers attach straight to the inner control, so this relies on
        /// preferredConnectionControl having been created in the constructor.
        /// </summary>
        public event EventHandler<GenericEventArgs<ServiceType>> ShowAvailableNetworks
        {
			add
			{
				preferredConnectionControl.ShowAvailableNetworks += value;
			}
			remove 
			{
				preferredConnectionControl.ShowAvailableNetworks -= value;
			}
        }

        public event EventHandler<GenericEventArgs<Contracts.Model.IMainConnection>> UnlockSim
        {
            add
            {
                preferredConnectionControl.UnlockSim += value;
            }
            remove
            {
                preferredConnectionControl.UnlockSim -= value;
            }
        }

        public UserControl UserControl
        {
			get { return this; }
        }

        /// <summary>
        /// Explicit IView members map onto the control's own Visible and Enabled properties.
        /// </summary>
        bool IView.Visible
        {
            get
            {
                return Visible;
            }
            set
            {
                Visible = value;
            }
        }

        bool IView.Enabled
        {
            get
            {
                return Enabled;
            }
            set
            {
                Enabled = value;
            }
        }

        Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Presenter);

		public View()
        {
            InitializeComponent();
		}

        /// <summary>
        /// The inner control starts hidden and stays so until a non-null connection list is
        /// assigned; layout is suspended while size, color and the child are set.
        /// </summary>
        private void InitializeComponent()
        {
            preferredConnectionControl = new PreferredConnectionControl();
            preferredConnectionControl.Visible = false;
            SuspendLayout();
            BackColor = Galrotro.View.Shared.Appearance.ControlBackColor;
            Size = new Size(534, 143);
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

        public IEnumerable<IMainConnection> MainConnections
        {
            get
            {
                return mainConnections;
            }
            set
            {
                // The value is not stored here: assigning null only unsubscribes from the old
                // connections, and the getter keeps returning the old list.
                OnMainConnectionsChanged(value);
            }
        }

	    void OnMainConnectionsChanged(IEnumerable<IMainConnection> newValue)
	    {
            logger.Log(TraceLevel.Verbose, "GPI OnMainConnectionsChanged"); 
            // Must run before the field is replaced, because UnregisterEvents walks the current
            // mainConnections; otherwise old connections would keep calling ConnectionChanged.
            UnregisterEvents();

            if (newValue == null)
                return;

            mainConnections = newValue;
            var isConnectionSelected = false;
            // Holds the first connection in the list as the fallback to display.
            IMainConnection conn = null;
            foreach (var connection in mainConnections)
            {
                logger.Log(TraceLevel.Verbose, "GPI Connection:{0}", connection.ServiceMode);
                if (conn == null)
                {
                    logger.Log(TraceLevel.Verbose, "GPI first:{0}", connection.ServiceMode);
                    conn = connection;
                }
                if (connection.IsSelected)
                {
                    logger.Log(TraceLevel.Verbose, "GPI selected:{0}", connection.ServiceMode);
                    isConnectionSelected = connection.IsSelected;
                    preferredConnectionControl.UpdateView(connection);
                }
                connection.MainConnectionChanged += ConnectionChanged;
            }

            // With no selected connection the first is shown; for [A, B] with neither selected, A
            // is shown. An empty list leaves conn null, so null goes to UpdateView and the error
            // message is shown.
            if(!isConnectionSelected)
                preferredConnectionControl.UpdateView(conn);
            
            if (conn == null)
            {
                        preferredConnectionControl.ShowErrorMessage();
            }            

            preferredConnectionControl.Visible = true;
	    }
				
		void UnregisterEvents()
		{
		    if (mainConnections == null)
		        return;
		        
		    foreach (var mainConnection in mainConnections)
		        mainConnection.MainConnectionChanged -= ConnectionChanged;			
		}
		
		void ConnectionChanged(object sender, ConnectionEventArgs e)
		{
            if (e == null || e.Connection == null)
                return;
            // Changes to connections that are neither selected nor currently displayed are
            // ignored.
            if(e.Connection.IsSelected || e.Connection == preferredConnectionControl.MainConnection)
                preferredConnectionControl.UpdateView(e.Connection);
		}
	}
}
