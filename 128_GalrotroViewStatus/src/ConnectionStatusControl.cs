namespace Galrotro.View.Status
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;

    using Galrotro.Base.Contracts;
    using Galrotro.Contracts.Common;
    using Galrotro.Contracts.Model;
    using Galrotro.Contracts.View;
    using Galrotro.Data;
    using Galrotro.View.Shared;

    /// <summary>
    /// Shows the status of a single connection with an expandable area for extended information.
    /// </summary>
    internal class ConnectionStatusControl : AnimatedListItem<IMainConnection>
    {
        /// <summary>
        /// Custom UI logger instance
        /// </summary>
        private static readonly UserInterfaceLog Logger = UserInterfaceLog.GetLogger();

        /// <summary>
        /// Default X position of the overview and extended information areas
        /// </summary>
        private const int DEFAULT_POSITION_X = 97;

        /// <summary>
        /// Default height of the small state
        /// </summary>
        private const int DEFAULT_MINIMUM_HEIGHT = 58;

        /// <summary>
        /// Default height of the extended state
        /// </summary>
        private const int DEFAULT_MAXIMUM_HEIGHT = 158;

        /// <summary>
        /// Top point of the extended informaiton area
        /// </summary>
        private const int DEFAULT_EXTENDED_POSITION_Y = 59;

        /// <summary>
        /// Height of the extended information panel
        /// </summary>
        private const int DEFAULT_EXTENDED_HEIGHT = 94;

        /// <summary>
        /// Control to show the connection status image and its animation connection state
        /// </summary>
        private ImageAnimation imgConnectionType;

        /// <summary>
        /// Control to show basic connection overview
        /// </summary>
        private ConnectionOverview connectionOverview;

        /// <summary>
        /// Control to show the extended connection information
        /// </summary>
        private ExtendedConnectionControl extendedInformation;

        /// <summary>
        /// Image provider to be used for image labels on this user control
        /// </summary>
        private IImageProvider imageProvider;

        /// <summary>
        /// Button to show the connection status bar
        /// </summary>
        private CollapseButton btnCollapse;

        /// <summary>
        /// Instance of display resolution provider.
        /// </summary>
        private readonly IDisplayResolution displayResolutionProvider;

        /// <summary>
        /// Event raised when a show networks link is clicked on the connection overview
        /// </summary>
        public event EventHandler<GenericEventArgs<ServiceType>> ShowAvailableNetworks;

        /// <summary>
        /// Event raised when the unlock sim link is clicked on the connection overview
        /// </summary>
        public event EventHandler<GenericEventArgs<IMainConnection>> UnlockSim;

        /// <summary>
        /// Event raised when the unlock device link is clicked on the connection overview
        /// </summary>
        public event EventHandler<GenericEventArgs<IMainConnection>> UnlockDevice;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionStatusControl" /> class.
        /// </summary>
        /// <param name="displayResolutionProvider">An instance of display resolution provider.</param>
        public ConnectionStatusControl(IDisplayResolution displayResolutionProvider)
        {
            // The provider is used by Initialize to build the child controls and by
            // OnParentChanged to scale heights, so it is rejected here, before Initialize runs.
            if (displayResolutionProvider == null)
            {
                throw new ArgumentNullException("displayResolutionProvider");
            }

            this.displayResolutionProvider = displayResolutionProvider;
            // Must follow the field assignment, because Initialize passes
            // displayResolutionProvider to both child controls.
            Initialize();
        }

        /// <summary>
        /// Initialize the design view
        /// </summary>
        private void Initialize()
        {
            this.imgConnectionType = new ImageAnimation(this) { AutoStart = true, Location = new Point(17, 2) };

            this.connectionOverview = new ConnectionOverview(this, displayResolutionProvider) { Location = new Point(DEFAULT_POSITION_X, 0) };
            this.connectionOverview.LinkClicked += this.connectionOverview_LinkClicked;

            // OnSizeChanged builds the button behind the same null check. Whichever runs first
            // creates it, so there is only ever one button and one CollapsedChanged subscription.
            if (this.btnCollapse == null)
            {
                this.btnCollapse = new StandardCollapseButton();
                this.btnCollapse.CollapsedChanged += this.btnCollapse_CollapseChanged;
                this.Controls.Add(this.btnCollapse);
            }

            this.extendedInformation = new ExtendedConnectionControl(this, displayResolutionProvider) { Location = new Point(DEFAULT_POSITION_X, DEFAULT_EXTENDED_POSITION_Y) };
            this.extendedInformation.ConnectingClicked += this.extendedInformation_ConnectingClicked;

            this.Radius = 10;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AnimationMode = Shared.AnimationMode.Windows;
            this.IsSelectable = false;

            // This does nothing until an item is set, because SetConnectionValues returns while
            // Item is null.
            this.SetConnectionValues();
        }

        /// <summary>
        /// Resets this client item
        /// </summary>
        public override void ResetItem()
        {
            // Detach from the previous connection so its events no longer refresh this control.
            // Item is null on the first call.
            if (this.Item != null)
            {
                this.Item.MainConnectionChanged -= this.connection_MainConnectionChanged;
                this.Item.StateChanged -= this.OnStateChanged;
            }
            base.ResetItem();
        }

        /// <summary>
        /// Sets a connections to this user control
        /// </summary>
        /// <param name="connection">connection</param>
        public void SetConnection(IMainConnection connection)
        {
            // Resetting first removes the old handlers. Setting the same connection twice
            // therefore never leaves two subscriptions.
            this.ResetItem();
            this.Item = connection;
            // Must be set before SetConnectionValues, which indexes this provider's image
            // dictionaries. A null connection throws here.
            this.imageProvider = Labels.ImageLabels(connection.ServiceMode);

            // capture events for state changes
            this.Item.MainConnectionChanged += this.connection_MainConnectionChanged;
            this.Item.StateChanged += this.OnStateChanged;

            // update all child controls
            this.SetConnectionValues();
        }

        /// <summary>
        /// Set the various controls of the overview connection surrounded box used for animation purposes
        /// </summary>
        internal void SetConnectionValues()
        {
            // Connection events may arrive on another thread. Invoke runs this on the UI thread
            // and blocks the caller until it finishes.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(this.SetConnectionValues));
                return;
            }

            // do not update while animating
            if (this.IsAnimating)
            {
                return;
            }
            if (this.Item == null)
            {
                return;
            }

            this.Visible = this.Item.IsVisible;

            // The dictionary is keyed by BriefState, so every state must have an image in both the
            // large and small sets. Otherwise the lookup below throws KeyNotFoundException.
            IDictionary<BriefConnectionState, Image> images = this.IsExpanded ? this.imageProvider.LargeImage : this.imageProvider.SmallImage;

            bool isSharedMode = this.Item.ServiceMode == ServiceType.SharedCable;

            this.imgConnectionType.Image = images[this.Item.BriefState];
            // The card stays stuck only for an activated, selected connection that is not in
            // shared cable mode.
            this.IsSticked = this.Item.IsActivated && !isSharedMode && this.Item.IsSelected;
            this.imgConnectionType.TooltipText = this.Item.BearerTypeDescription;

            // set the details of the connection
            this.connectionOverview.UpdateFromConnection(this.Item, this.imageProvider);

            // lets not update for shared mode until we get a better idea on how to handle its state management
            this.HasAnimationEffect = !isSharedMode;

            // do not show collapse button for shared mode
            this.btnCollapse.Visible = !isSharedMode;

            // do not position shared mode card at all as its not functional
            this.TabStop = !isSharedMode;

            // Receives IsExpanded so the extended area matches the size chosen by the last
            // animation.
            this.extendedInformation.SetConnectionState(this.Item, this.imageProvider, this.IsExpanded);
        }

        /// <summary>
        /// Initializes event handlers for all sub components.
        /// </summary>
        protected override void InitializeSubComponents()
        {
            ////nothing to do
        }

        /// <summary>
        /// Achieves initial loading of events and controls. 
        /// </summary>
        /// <param name="e">event data</param>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // only update when parent is ready
            if (this.Parent == null)
            {
                return;
            }

            // Width comes from the parent, so sizes can only be computed once a parent exists.
            int width = this.Parent.Width;

            // setup sizes for sub controls
            this.connectionOverview.Size = new Size(width - DEFAULT_POSITION_X, DEFAULT_MINIMUM_HEIGHT);
            // The scale factor is cast to int before multiplying, so 1.5 gives 1 and 2.0 gives 2.
            // For example, 94 stays 94 at 1.5 and becomes 188 at 2.0.
            this.extendedInformation.Size = new Size(width - DEFAULT_POSITION_X, DEFAULT_EXTENDED_HEIGHT * (int)this.displayResolutionProvider.GuiScaleFactor.Height);

            // adjust our own controls height because all our animations are height based only
            this.MaximumSize = new Size(width, DEFAULT_MAXIMUM_HEIGHT * (int)this.displayResolutionProvider.GuiScaleFactor.Height);
            // Animations only change height, so minimum and maximum share the parent width.
            this.MinimumSize = new Size(width, DEFAULT_MINIMUM_HEIGHT * (int)this.displayResolutionProvider.GuiScaleFactor.Height);
            // Every new parent starts the card collapsed. SelectAnimationDirection then returns
            // Out on the next click.
            this.Size = this.MinimumSize;
        }

        /// <summary>
        /// This event handler is called when the size of the control changes
        /// </summary>
        /// <param name="e">event parameters</param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Creates the button if this runs before Initialize has, using the same null check so
            // only one button exists.
            if (this.btnCollapse == null)
            {
                this.btnCollapse = new StandardCollapseButton();
                this.btnCollapse.CollapsedChanged += this.btnCollapse_CollapseChanged;
                this.Controls.Add(this.btnCollapse);
            }
            // The button's Width is used for both offsets, which places it as a square 5 px in
            // from the bottom-right corner.
            this.btnCollapse.Location = new Point(this.ClientRectangle.Width - this.btnCollapse.Width - 5, this.Height - this.btnCollapse.Width - 5);
        }

        /// <summary>
        /// Is called when the animation starts
        /// </summary>
        /// <param name="ad">animation type</param>
        protected override void OnAnimationStart(AnimationDirection ad)
        {
            base.OnAnimationStart(ad);
            Logger.Log(TraceLevel.Verbose, "Animation of module starts, size is {0}; Extended visible={1}", this.Size, this.extendedInformation.Visible.ToString(CultureInfo.InvariantCulture));

            ////hide extended information when animating
            if (this.Size == this.MaximumSize)
            {
                this.extendedInformation.Visible = false;
            }
        }

        /// <summary>
        /// Is called when the animation ends
        /// </summary>
        protected override void OnAnimationComplete()
        {
            base.OnAnimationComplete();
            Logger.Log(TraceLevel.Verbose, "Animation of module completed, size is {0}; Extended visible={1}", this.Size, this.extendedInformation.Visible.ToString(CultureInfo.InvariantCulture));
            // Intermediate heights are ignored; only the two end sizes refresh the content.
            if (this.Size == this.MaximumSize || this.Size == this.MinimumSize)
            {
                // The extended area is shown only once the full height is reached.
                if (this.Size == this.MaximumSize)
                {
                    this.extendedInformation.Visible = true;
                }
                // update the controls for both sizes
                this.SetConnectionValues();
            }

            // The handler is detached while Collapsed is set here. Otherwise this programmatic
            // change would raise CollapsedChanged and start another animation.
            this.btnCollapse.CollapsedChanged -= this.btnCollapse_CollapseChanged;
            this.btnCollapse.Collapsed = !this.IsCollapsed;
            // When collapsed, the button comes first in tab order.
            this.btnCollapse.TabIndex = this.IsCollapsed ? 0 : 1;
            this.btnCollapse.CollapsedChanged += this.btnCollapse_CollapseChanged;
        }

        /// <summary>
        /// On overriding gets the animation direction for this animation cycle
        /// </summary>
        /// <returns>animation direction</returns>
        protected override AnimationDirection SelectAnimationDirection()
        {
            ////extend if minimum size is currently applied
            return this.Size == this.MinimumSize ? AnimationDirection.Out : AnimationDirection.In;
        }

        /// <summary>
        /// Update control size so it fills up the parent from left to right always
        /// </summary>
        /// <param name="e">location</param>
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            // The nested LocationChanged finds X already 0. WinForms raises no event for an
            // unchanged location, so the recursion stops after one level.
            this.Location = new Point(0, this.Location.Y);
        }

        /// <summary>
        /// Called when the collapse button is pressed or unpressed
        /// </summary>
        /// <param name="sender">SENDER</param>
        /// <param name="e">EVENT PARAMS</param>
        private void btnCollapse_CollapseChanged(object sender, EventArgs e)
        {
            // Any size other than MinimumSize, including a height partway through an animation,
            // yields In.
            AnimationDirection ad = this.SelectAnimationDirection();
            Logger.Log(TraceLevel.Info, "Animating status module ({0}):{1}", this.Item, ad);
            // The animation is started by calling OnAnimationStart directly with the chosen
            // direction.
            this.OnAnimationStart(ad);
        }

        /// <summary>
        /// Called when the connection state of the item changes
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void OnStateChanged(object sender, ConnectionEventArgs e)
        {
            // repaint the control because the connection text label might have changed
            this.Invalidate();
        }

        /// <summary>
        /// Called when the provided connection changes
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void connection_MainConnectionChanged(object sender, ConnectionEventArgs e)
        {
            this.SetConnectionValues();
        }

        /// <summary>
        /// Event handler for when the user clicks on either Connect or Disconnect in the extended information area
        /// </summary>
        private void extendedInformation_ConnectingClicked()
        {
            // The label only selects the log text. The same call below serves both connect and
            // disconnect.
            string connectionAction = this.Item.IsConnected ? "Disconnect" : "Connect";
            Logger.Log(TraceLevel.Info, "Advanced View: {0} button clicked ({1})", connectionAction, this.Item);
            this.Item.DoChangeServiceState();
        }

        /// <summary>
        /// Handles the link click event of the overview control
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void connectionOverview_LinkClicked(object sender, GenericEventArgs<SpecialState> e)
        {
            // Any other SpecialState value is ignored. Puk raises UnlockDevice, not UnlockSim.
            switch (e.Value)
            {
                case SpecialState.AskForPin:
                    this.OnAskForPin();
                    break;
                case SpecialState.Network:
                    this.OnShowAvailableNetworks();
                    break;
                case SpecialState.Puk:
                    this.OnUnlockDevice();
                    break;
            }
        }

        /// <summary>
        /// Raises the ShowAvailableNetworks event
        /// </summary>
        private void OnShowAvailableNetworks()
        {
            // With no subscribers, the click is neither logged nor forwarded.
            if (ShowAvailableNetworks != null)
            {
                Logger.Log(TraceLevel.Info, "Advanced View: Show available networks link clicked ({0})", this.Item);
                ShowAvailableNetworks(this, new GenericEventArgs<ServiceType>(this.Item.ServiceMode));
            }
        }

        /// <summary>
        /// Ask for PIN.
        /// </summary>
        private void OnAskForPin()
        {
            if (UnlockSim != null)
            {
                Logger.Log(TraceLevel.Info, "Advanced View: Unlock SIM clicked ({0})", this.Item);
                UnlockSim(this, new GenericEventArgs<IMainConnection>(this.Item));
            }
        }

        /// <summary>
        /// Unlock Device.
        /// </summary>
        private void OnUnlockDevice()
        {
            if (UnlockDevice != null)
            {
                Logger.Log(TraceLevel.Info, "Advanced View: Unlock device clicked ({0})", this.Item);
                UnlockDevice(this, new GenericEventArgs<IMainConnection>(this.Item));
            }
        }
    }
}
