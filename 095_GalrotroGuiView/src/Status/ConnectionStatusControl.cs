using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;

using BriefConnectionState = Galrotro.Gui.Interfaces.Common.BriefConnectionState;
using ServiceType = Galrotro.Data.ServiceType;


namespace Galrotro.Gui.View.Status
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    internal class ConnectionStatusControl : AnimatedListItem<IMainConnection>
    {
        private static readonly UserInterfaceLog Logger = UserInterfaceLog.GetLogger();
        private const int DEFAULT_POSITION_X = 97;

        private const int DEFAULT_MINIMUM_HEIGHT = 58;
        private const int DEFAULT_MAXIMUM_HEIGHT = 158;
        private const int DEFAULT_EXTENDED_POSITION_Y = 59;
        private const int DEFAULT_EXTENDED_HEIGHT = 94;

        private ImageAnimation imgConnectionType;
        private ConnectionOverview connectionOverview;
        private ExtendedConnectionControl extendedInformation;
		private IImageProvider imageProvider;
		private CollapseButton btnCollapse;
        private readonly IDisplayResolution displayResolutionProvider;
        private readonly IManagedToolTipLogicModel managedToolTip;

        #region --- Events ---

        internal event Action<ServiceType> ShowAvailableNetworks;
        internal event Action<IMainConnection> UnlockSim;
        internal event Action<IMainConnection> UnlockDevice;
        internal event Action CallNotifier;

        #endregion

        #region --- Member Initialization ---

        private void Initialize()
        {
            imgConnectionType = new ImageAnimation(this, managedToolTip)
                                    {
                                        AutoStart = true,
                                        Location = new Point(17, 2)
                                    };



            connectionOverview = new ConnectionOverview(this, displayResolutionProvider, managedToolTip)
                                     {
                                         Location = new Point(DEFAULT_POSITION_X, 0)
                                     };
            connectionOverview.LinkClicked += connectionOverview_LinkClicked;


            // OnSizeChanged also creates the button when it is null. This guard ensures only one
            // button exists and only one handler is attached, whichever method runs first.
            if (btnCollapse == null)
            {
                btnCollapse = new StandardCollapseButton();
                btnCollapse.CollapsedChanged += btnCollapse_CollapseChanged;
                this.Controls.Add(btnCollapse);  
            }

            extendedInformation = new ExtendedConnectionControl(this, displayResolutionProvider, managedToolTip)
                                      {
                                          Location = new Point(DEFAULT_POSITION_X, DEFAULT_EXTENDED_POSITION_Y)
                                      };
            extendedInformation.ConnectingClicked += extendedInformation_ConnectingClicked;

            Radius = 10;
            AutoScaleMode = AutoScaleMode.Font;
            AnimationMode = AnimationMode.FlipDown;
            IsSelectable = false;

            SetConnectionValues();
        }


        public override void ResetItem()
        {
            if (Item != null)
            {
                Item.MainConnectionChanged -= connection_MainConnectionChanged;
                Item.StateChanged -= OnStateChanged; 
            }
            base.ResetItem();
        }

        /// <summary>
        /// Sets the current connection.
        /// </summary>
        /// <param name="connection">The new current connection.</param>
		internal void SetConnection(IMainConnection connection)
		{
			// The handlers are detached from the previous connection first, so that connection no
			// longer updates this tile.
			ResetItem();

			Item = connection;

            // imageProvider must be set before SetConnectionValues runs, because the non-router
            // branch indexes into it.
            imageProvider = Labels.ImageLabels(connection.ServiceMode);
            Item.MainConnectionChanged += connection_MainConnectionChanged; 
            Item.StateChanged += OnStateChanged;

			SetConnectionValues();
		}
       

        /// <summary>
        /// Sets the GUI values to the current connection values.
        /// </summary>
        internal void SetConnectionValues()
        {
            // Property setters on the tile can be called from non-UI threads when the connection
            // raises events, so the call is marshalled to the UI thread and run again there.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(SetConnectionValues));
                return;
            }

            // Values are not applied during an expand or collapse. OnAnimationComplete calls this
            // method again once the size settles at the minimum or maximum.
            if (IsAnimating) return;
            // A tile that has no connection yet keeps its current look.
            if (Item == null)  return; 
			
			Visible = Item.IsVisible;
			bool isDialUp = Item.ServiceMode == ServiceType.DialUp;
            bool isRouter = Item.IsRouter; 

            if (!isRouter)
            {
                // The image set follows the expanded state, and the dictionary is indexed by
                // BriefState. This assumes the provider has an entry for every state that can
                // occur.
                var images = IsExpanded ? imageProvider.LargeImage : imageProvider.SmallImage;
                imgConnectionType.Image = images[Item.BriefState];
                // Only an activated, selected connection that is not dial-up stays pinned open.
                IsSticked = Item.IsActivated && (!isDialUp && Item.IsSelected);
            }
            else
            {
                if (Item.UseDuImage4Router)
                {
                    imgConnectionType.Image = Galrotro.Resources.Images.WebApp_du_40x54;
                }
                else
                {
                    imgConnectionType.Image = Galrotro.Resources.Images.WebApplication_40x54;
					
                }
				// Router tiles are never pinned, and their collapse button is reset. The button is
				// also hidden further down.
				IsSticked = false;
				btnCollapse.Collapsed = false; 
            }
            imgConnectionType.TooltipText = Item.BearerTypeDescription;
			connectionOverview.UpdateFromConnection(Item, imageProvider);
            // Dial-up and router tiles neither animate nor show a collapse button, so they stay at
            // their minimum size.
            HasAnimationEffect = !isDialUp && !isRouter;
			btnCollapse.Visible = !isDialUp && !isRouter;
			TabStop = !isDialUp;
			extendedInformation.SetConnectionState(Item, imageProvider, IsExpanded);
		}
        #endregion

        #region --- Events Overrides ---

        /// <summary>
        /// Overwritten to Initialize subcomponents if not already initialized.
        /// </summary>
        protected override void InitializeSubComponents()
		{
		}

		/// <summary>
		/// Called when the parent control for this control is changed.
		/// </summary>
		/// <param name="e">An EventArgs that contains the event data.</param>
		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			if (Parent == null)
				return;

            // Widths come from the parent, so sizing waits until the tile has one. Heights are
            // scaled by the integer part of the GUI scale factor. For example, a factor of 1.5
            // gives 58 * 1 = 58 for the minimum height.
            int headerWidth = Parent.Width;
            connectionOverview.Size = new Size(headerWidth - DEFAULT_POSITION_X, DEFAULT_MINIMUM_HEIGHT);
			
            extendedInformation.Size = new Size(headerWidth - DEFAULT_POSITION_X,
                DEFAULT_EXTENDED_HEIGHT * (int)displayResolutionProvider.GuiScaleFactor.Height);
            MaximumSize = new Size(headerWidth,
                DEFAULT_MAXIMUM_HEIGHT * (int)displayResolutionProvider.GuiScaleFactor.Height);
            MinimumSize = new Size(headerWidth,
                DEFAULT_MINIMUM_HEIGHT * (int)displayResolutionProvider.GuiScaleFactor.Height);
			// A tile that is newly parented always starts collapsed.
			this.Size = MinimumSize;
			
		}

		/// <summary>
		/// Called when size of something changes.
		/// </summary>
		/// <param name="e">An EventArgs that contains the event data.</param>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);

			if (btnCollapse == null)
			{
				btnCollapse = new StandardCollapseButton();
				btnCollapse.CollapsedChanged += btnCollapse_CollapseChanged;
				this.Controls.Add(btnCollapse);  
			}
            // Keeps the collapse button 5 pixels from the bottom-right corner. The button's width
            // is also used as its height.
            btnCollapse.Location = new Point(ClientRectangle.Width - btnCollapse.Width - 5, this.Height - btnCollapse.Width - 5);
		}

		/// <summary>
		/// Begins the animation of the AnimatedBaseControl.
		/// </summary>
		/// <param name="ad">The AnimationDirection that specifies how the base control should be animated.</param>
		protected override void OnAnimationStart(AnimationDirection ad)
		{
			base.OnAnimationStart(ad);
			Logger.Log(System.Diagnostics.TraceLevel.Verbose, "Animation of module starts, size is {0}; Extended visible={1}", Size, extendedInformation.Visible.ToString());
			
			// The extended panel is hidden while the tile is at full size, so it does not show
			// during the shrink. OnAnimationComplete shows it again at full size.
			if (Size == MaximumSize)
				extendedInformation.Visible = false;
		}

		/// <summary>
		/// Called when the animation of the AnimatedBaseControl has been completed.
		/// </summary>
		protected override void OnAnimationComplete()
		{
			base.OnAnimationComplete();
			Logger.Log(System.Diagnostics.TraceLevel.Verbose, "Animation of module completed, size is {0}; Extended visible={1}", Size, extendedInformation.Visible.ToString());
			// Intermediate sizes during the animation are ignored. Values are refreshed only at
			// either end.
			if (Size == MaximumSize || Size == MinimumSize)
			{
				if (Size == MaximumSize)
					extendedInformation.Visible = true;

				SetConnectionValues();
			}

			//the CollapseButton will change the own state, so that we have to turn of the event handler
			btnCollapse.CollapsedChanged -= btnCollapse_CollapseChanged;
            btnCollapse.Collapsed = !IsCollapsed;
			btnCollapse.TabIndex = IsCollapsed ? 0 : 1;
			btnCollapse.CollapsedChanged += btnCollapse_CollapseChanged;
		}
		/// <summary>
		/// Determines in which direction the animation should be animated.
		/// </summary>
		/// <returns>An AnimationDirection value that specifies how the animation should be animated.</returns>
		protected override AnimationDirection SelectAnimationDirection()
		{
			// Any size other than the minimum counts as expanded, so the next animation shrinks
			// the tile.
			return Size == MinimumSize ? AnimationDirection.Maximize : AnimationDirection.Minimize;
		}

    	/// <summary>
    	/// Called when the location of the control changed.
    	/// </summary>
    	/// <param name="e">An EventArgs that contains the event data.</param>
		protected override void OnLocationChanged(EventArgs e)
		{
			base.OnLocationChanged(e);

			//Is set to be at 0,0 in the FlowLayout where it should be!
			Location = new Point(0, Location.Y);
		}
		#endregion

        #region --- Events Handling ---

        /// <summary>
		/// Is called when the collapse state is changed
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void btnCollapse_CollapseChanged(object sender, EventArgs e)
		{
		    // The collapse button drives the animation directly, choosing the direction from the
		    // current size.
		    var direction = SelectAnimationDirection();
			Logger.Log(System.Diagnostics.TraceLevel.Info, "Animating status module ({0}):{1}", Item, direction);
			OnAnimationStart(direction);
		}

        private void OnStateChanged(IMainConnection connection)
        {
            Invalidate();
        }

		/// <summary>
		/// Is called when the connection instance has been changed.
		/// </summary>
		/// <param name="connection">The new connection instance.</param>
		private void connection_MainConnectionChanged(IMainConnection connection)
		{
			SetConnectionValues();
		}

		/// <summary>
		/// Is called when the user clicks on the Connect/Disconnect button.
		/// </summary>
		private void extendedInformation_ConnectingClicked()
		{
			// The connection decides whether to connect or disconnect. The text is only for the
			// log.
			string action = Item.IsConnected ? "Disconnect" : "Connect";
			Logger.Log(System.Diagnostics.TraceLevel.Info, "Advanced View: {0} button clicked ({1})", action, Item);
			Item.DoChangeServiceState();
		}

        /// <summary>
        /// Is called when the user clicks on the state description links.
        /// </summary>
        /// <param name="state">The current state of the view.</param>
        private void connectionOverview_LinkClicked(SpecialState state)
        {
            switch (state)
            {
                case SpecialState.AskPin:
                    OnAskForPin();
                    break;

                case SpecialState.ShowAvailableNetworks:
                    OnShowAvailableNetworks();
                    break;

                case SpecialState.UnlockDevice:
                    OnUnlockDevice();
                    break;

                case SpecialState.CallNotifier:
                    // This is raised only when a handler is attached.
                    Action notifier = CallNotifier;
                    if (notifier != null) notifier();
                    break;
            }
        }

        #endregion

        #region --- Event Firing ---

        private void OnShowAvailableNetworks()
        {
            // The delegate is copied so that an unsubscribe between the null check and the call
            // cannot cause a null invocation.
            Action<ServiceType> temp = ShowAvailableNetworks;
            if (temp == null) return;
            
            Logger.Log(System.Diagnostics.TraceLevel.Info, "Advanced View: Show available networks link clicked ({0})", Item);
            temp(Item.ServiceMode);
        }

        private void OnAskForPin()
        {
            Action<IMainConnection> temp = UnlockSim;
            if (temp == null) return;

            Logger.Log(System.Diagnostics.TraceLevel.Info, "Advanced View: Unlock SIM clicked ({0})", Item);
            temp(Item);
        }

        /// <summary>
        /// Displays the unlock dialog.
        /// </summary>
        private void OnUnlockDevice()
        {
            Action<IMainConnection> temp = UnlockDevice;
            if (temp == null) return;
            
            Logger.Log(System.Diagnostics.TraceLevel.Info, "Advanced View: Unlock device clicked ({0})", Item);
            temp(Item);
        }

        #endregion

        internal ConnectionStatusControl(IDisplayResolution displayResolutionProvider,
            IManagedToolTipLogicModel managedToolTip)
        {
            this.managedToolTip = managedToolTip;
            // managedToolTip is stored without a check, but the resolution provider is required
            // because every size calculation uses it.
            if (displayResolutionProvider == null)
            {
                throw new ArgumentNullException("displayResolutionProvider");
            }
            this.displayResolutionProvider = displayResolutionProvider;

            Initialize();

        }
    }
}
