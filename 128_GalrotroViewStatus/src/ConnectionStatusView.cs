/*
 * Stacks three children in one top-down column: a label for the ABC state, a container of
 * connection modules, and a browser pane for messages. A presenter drives it through the view
 * interfaces. Setting MainConnections stores the list and passes it to the container through
 * RefreshView. Init collapses the container's non-sticky controls first and then refreshes. The
 * three connection events are forwarded straight to the container's own events. SetMinimumWidth
 * gives all three children the same width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.Data;
using Galrotro.View.Shared;

namespace Galrotro.View.Status
{
    internal sealed class ConnectionStatusView : FlowLayoutPanel, IStatusView, IConnectionViewBase, IMessagingView, IView, IMinimumWidthRequired
    {
        private IEnumerable<IMainConnection> mainConnections;

        private ConnectionStatusContainer container;

        private AntiAliasedLabel labelAbcState;
        private MessageControl messageControl;
        private readonly IDisplayResolution displayResolutionProvider;

        public ConnectionStatusView(IDisplayResolution displayResolutionProvider)
        {
            this.displayResolutionProvider = displayResolutionProvider;

            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            container = new ConnectionStatusContainer(displayResolutionProvider) {Dock = DockStyle.Top};
            messageControl = new MessageControl {Visible = false};
            labelAbcState = new AntiAliasedLabel
                {
                    Font = Appearance.Fonts.NormalBold,
                    ForeColor = Appearance.ForeColor,
                    AutoSize = false,
                    TextAlign = ContentAlignment.MiddleLeft
                };

            AutoSize = true;
            WrapContents = false;
            FlowDirection = FlowDirection.TopDown;
            BackColor = Appearance.BackColor;


            Controls.AddRange(new Control[] {labelAbcState, container, messageControl});

            ResumeLayout();
        }

        public void SetMinimumWidth(int width)
        {
            // Margin.Size.Width is the left plus right margin, so the children fit inside the
            // panel. For example, a width of 620 with 3 px margins on each side gives 614.
            int minimumWidth = width - container.Margin.Size.Width;

            // Each property is assigned only when it differs, so calling this again with the same
            // width causes no extra layout work.
            if (container.MinimumSize.Width != minimumWidth)
            {
                container.MinimumSize = new Size(minimumWidth, 0);
            }

            if (messageControl.Width != minimumWidth)
            {
                messageControl.Width = minimumWidth;
            }

            if (labelAbcState.Width != minimumWidth)
            {
                labelAbcState.Width = minimumWidth;
            }
        }

        public void Init()
        {
            // The collapse happens first, then the current connections, if any, are pushed to the
            // container.
            container.CollapseAllNotStickedControls();
            RefreshView();
        }

        #region Implementation of IConnectionViewBase

        /// <summary>
        /// These accessors attach handlers directly to the container, so the container raises the
        /// event and supplies its own sender.
        /// </summary>
        public event EventHandler<GenericEventArgs<ServiceType>> ShowAvailableNetworks
        {
            add { container.ShowAvailableNetworks += value; }
            remove { container.ShowAvailableNetworks -= value; }
        }

        public event EventHandler<GenericEventArgs<IMainConnection>> UnlockSim
        {
            add { container.UnlockSim += value; }
            remove { container.UnlockSim -= value; }
        }

        public event EventHandler<GenericEventArgs<IMainConnection>> UnlockDevice
        {
            add { container.UnlockDevice += value; }
            remove { container.UnlockDevice -= value; }
        }

        /// <summary>
        /// The explicit IView members route to the Control's own Visible and Enabled properties.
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

        public IEnumerable<IMainConnection> MainConnections
        {
            get { return mainConnections; }

            set
            {
                // Assigning null stores null, but RefreshView then leaves the container untouched,
                // so it keeps showing the previous modules.
                mainConnections = value;
                RefreshView();
            }
        }
        #endregion

        #region Implementation of IMessagingView

        public void DisplayMessaging(IMessagingObject messagingObject)
        {
            if (messagingObject == null)
            {
                messageControl.Visible = false;
                return;
            }

            // An object with neither content nor a URI hides the pane instead of showing an empty
            // browser.
            if (!messagingObject.HasContent && !messagingObject.IsUri)
            {
                messageControl.Visible = false;
                return;
            }

            messageControl.Visible = true;
            messageControl.DisplayMessaging(messagingObject);
        }

        #endregion

        #region Implementation of IStatusView

        public void ShowCurrentAbcState(string abcStatusDescription)
        {
            // A null description hides the label. An empty string keeps it visible but blank.
            labelAbcState.Visible = (abcStatusDescription != null);
            labelAbcState.Text = abcStatusDescription;
        }

        #endregion

        private void RefreshView()
        {
            // This runs from both Init and the setter, so a view that has never been given
            // connections does nothing here.
            if (mainConnections == null)
            {
                return;
            }

            container.UpdateConnectionModules(mainConnections);
        }
    }
}
