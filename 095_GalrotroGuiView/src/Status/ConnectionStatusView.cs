/*
 * A top-down, non-wrapping flow panel that stacks three children in a fixed order: an ABC status
 * label, a container of connection modules and a message area that starts hidden. The public
 * events add nothing of their own: each handler is attached to or detached from the container, so
 * the container must exist before any subscription, and the constructor creates it. Assigning
 * MainConnections passes the list straight to the container. SetMinimumWidth keeps all three
 * children at one common width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;
using Appearance = Galrotro.View.Shared.Appearance;

using Galrotro.Core.Contracts;


namespace Galrotro.Gui.View.Status
{
    /// <summary>
    /// The IView members are implemented explicitly and only pass through to the control's own
    /// Visible and Enabled.
    /// </summary>
    internal sealed class ConnectionStatusView : FlowLayoutPanel, IConnectionViewBase, IMessagingView, IMinimumWidthRequired
    {        
        /// <summary>
        /// Stays null until MainConnections is assigned, and RefreshView does nothing while it is
        /// null.
        /// </summary>
        private IEnumerable<IMainConnection> mainConnections;
        
        private ConnectionStatusContainer container;

        private AntiAliasedLabel labelAbcState;
        
        private MessageControl messageControl;
        
        private readonly IDisplayResolution displayResolutionProvider;
        private readonly IL2CoreGuiSeparation coreGuiSeparation;
        private readonly IManagedToolTipLogicModel managedToolTip;
        
        #region --- Events ---

        /// <summary>
        /// Handlers are stored on the container, not here, so a handler can only be removed by
        /// passing the same delegate that was added.
        /// </summary>
        public event Action<Galrotro.Data.ServiceType> ShowAvailableNetworks
        {
            add
            {
                container.ShowAvailableNetworks += value;
            }
            remove
            {
                container.ShowAvailableNetworks -= value;
            }
        }

        public event Action<IMainConnection> UnlockSim
        {
            add
            {
                container.UnlockSim += value;
            }
            remove
            {
                container.UnlockSim -= value;
            }
        }

        public event Action<IMainConnection> UnlockDevice
        {
            add
            {
                container.UnlockDevice += value;
            }
            remove
            {
                container.UnlockDevice -= value;
            }
        }

        /// <summary>
        /// Fires every time a carrier event occurs.
        /// Triggers some stuff in controller, i.e refresh display etc.
        /// </summary>
        public event Action CallNotifier
        {
            add
            {
                container.CallNotifier += value;
            }

            remove
            {
                container.CallNotifier -= value;
            }
        }
        #endregion

        /// <summary>
        /// The order given to AddRange sets the top-down order: label, container, message area. The
        /// message height is multiplied by the unrounded scale factor, so a height of 40 with a
        /// factor of 1.25 becomes 50.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            ////////////// Module to hold the 3 baseModules //////////////////////
            container = new ConnectionStatusContainer(displayResolutionProvider, managedToolTip, coreGuiSeparation);
            container.Dock = DockStyle.Top;

            ////////////// COMMENTS AREA //////////////////////
            messageControl = new MessageControl();
            messageControl.Visible = false; 
            
            ////////////// ABC-Kunde //////////////////////////
            this.labelAbcState = new AntiAliasedLabel
                                   {
                                       Font = Appearance.Fonts.NormalBold,
                                       ForeColor = Appearance.ForeColor,
                                       AutoSize = false, 
                                       TextAlign = System.Drawing.ContentAlignment.MiddleLeft
                                   };

            AutoSize = true;
            // Adjust size
            messageControl.Height = (int) (messageControl.Height*displayResolutionProvider.GuiScaleFactor.Height);

            WrapContents = false;
            FlowDirection = FlowDirection.TopDown;
            BackColor = Appearance.BackColor;

            Controls.AddRange(new Control[]{labelAbcState, container, messageControl});
            ResumeLayout();
        }

        /// <summary>
        /// Margin.Size.Width is the sum of the left and right margins. A width of 320 with margins
        /// of 3 and 3 gives 314 for all three children. A height of 0 in MinimumSize sets no lower
        /// limit on height, and each value is assigned only when it differs.
        /// </summary>
        public void SetMinimumWidth(int width)
        {
            int newWidth = width - container.Margin.Size.Width;
            if (container.MinimumSize.Width != newWidth)
            {
                container.MinimumSize = new Size(newWidth, 0);
            }
            if (messageControl.Width != newWidth)
            {
                messageControl.Width = newWidth;
            }
            if (labelAbcState.Width != newWidth)
            {
                labelAbcState.Width = newWidth;
            }
        }

        /// <summary>
        /// Collapses the modules that are not sticked first, then pushes the current connections.
        /// If none have been assigned yet, only the collapse happens.
        /// </summary>
        public void Init()
        {
            container.CollapseAllNotStickedControls();
            RefreshView();
        }

        /// <summary>
        /// Gets or sets the main connections displayed by the view.
        /// </summary>
        /// <value>The main connections.</value>
        public IEnumerable<IMainConnection> MainConnections
        {
            get { return mainConnections; }
            // Assigning null does not clear the container. RefreshView returns early, so the
            // modules that were shown before stay in place.
            set
            {
                mainConnections = value;
                RefreshView();
            }
        }

        /// <summary>
        /// The area is shown when the object has content or is a URI, and hidden when it is null or
        /// has neither.
        /// </summary>
        public void DisplayMessaging(IMessagingObject messagingObject)
        {
            if (messagingObject == null)
            {
                messageControl.Visible = false;
                return;
            }
            if (!messagingObject.HasContent && !messagingObject.IsUri)
            {
                messageControl.Visible = false;
                return;
            }
            messageControl.Visible = true;
            messageControl.DisplayMessaging(messagingObject);
        }

        ///<summary>
        /// Shows a string indicating the current ABC status description.
        ///</summary>
        public void ShowCurrentAbcState(string abcStatusDescription)
        {
            // Only null hides the label. The text is assigned in every case.
            labelAbcState.Visible = abcStatusDescription != null;
            labelAbcState.Text = abcStatusDescription;
        }

        /// <summary>
        /// Refreshes all child controls (used for startup, idling connectionStatusContainer).
        /// </summary>
        private void RefreshView()
        {
            if (mainConnections == null)
            {
                return;
            }

            container.UpdateConnectionModules(mainConnections);
        }



        internal ConnectionStatusView(IDisplayResolution displayResolutionProvider,IManagedToolTipLogicModel managedToolTip,ICoreInstanceProvider coreInstanceProvider)
        {
            this.displayResolutionProvider = displayResolutionProvider;
            this.managedToolTip = managedToolTip;
            // Fetched before InitializeComponent runs, because the container is built with this
            // instance.
            coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            InitializeComponent();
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
    }
}
