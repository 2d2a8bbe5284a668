using System;
using System.Windows.Forms;

namespace Galrotro.View.Notification
{
    /// <summary>
    /// Provide a handler for access to tray bar icons.
    /// </summary>
    public class SystrayIconProvider
    {
        /// <summary>
        /// Icon pointing to tray bar
        /// </summary>
        NotifyIcon contextMenuIcon;

        /// <summary>
        /// Points to the currently active menu
        /// </summary>
        bool droppedDown;

        /// <summary>
        /// Points to the executed click
        /// </summary>
        bool doubleClicked;

        /// <summary>
        /// Serves to control the correct registration of icon clicks
        /// </summary>
        int eventCounter;

        /// <summary>
        /// Creates and inits a new tray bar icon and the associated mouse log
        /// </summary>
        public SystrayIconProvider()
        {
            // Creates the icon, hooks its double-click and the shared mouse timer, then arms the
            // MouseUp handler.
            InitNotifyIcon();
        }

        /// <summary>
        /// Destructor - frees the associated mouse log
        /// </summary>
        ~SystrayIconProvider()
        {
            // The mouse timer is static in MouseHandlingProvider, so finalizing any provider tears
            // it down for all users.
            MouseHandlingProvider.DeinitializeEvent();
        }

        /// <summary>
        /// Returns a tray bar icon with a new context menu
        /// </summary>
        /// <param name="contextMenu">new context menu</param>
        /// <returns>tray bar icon with the new menu</returns>
        public NotifyIcon GetNotifyIcon(ContextMenuStrip contextMenu)
        {
            // The Closed handler is moved from the old menu to the new one so that only one menu
            // is ever subscribed. A null menu is allowed.
            if (contextMenuIcon.ContextMenuStrip != null) contextMenuIcon.ContextMenuStrip.Closed -= new ToolStripDropDownClosedEventHandler(OnMenuClosed);
            contextMenuIcon.ContextMenuStrip = contextMenu;
            if (contextMenuIcon.ContextMenuStrip != null) contextMenuIcon.ContextMenuStrip.Closed += new ToolStripDropDownClosedEventHandler(OnMenuClosed);
            contextMenuIcon.Visible = true;
            return contextMenuIcon;
        }

        /// <summary>
        /// Inits the associated tray bar icon
        /// </summary>
        private void InitNotifyIcon()
        {
            droppedDown = false;
            doubleClicked = false;
            eventCounter = 0;
            contextMenuIcon = new NotifyIcon();
            InitializeEvents();
        }

        private void InitializeEvents()
        {
            contextMenuIcon.MouseDoubleClick += (o, e) =>
            {
                doubleClicked = true;
            };

            MouseHandlingProvider.InitializeEvent((o, e) =>
            {
                EvaluateMouseClicks();
            });

            ActivateMouseEvent();
        }

        /// <summary>
        /// Resets the current mouse activity.
        /// </summary>
        private void ResetMouseEvent()
        {
            // eventCounter tracks how many MouseUp subscriptions exist, so this loop removes every
            // one. This keeps OnMouseUp from firing more than once per release.
            while (eventCounter > 0)
            {
                eventCounter--;
                contextMenuIcon.MouseUp -= OnMouseUp;
            }
        }

        private void DeactivateMouseEvent()
        {
            ResetMouseEvent();

            // MouseUp stays detached until the timer tick, so further releases inside the
            // double-click window are ignored.
            MouseHandlingProvider.ActivateMouseEvaluation();
        }

        /// <summary>
        /// Returns to the idle state: the timer is stopped, the double-click flag is cleared, and
        /// exactly one MouseUp handler is attached.
        /// </summary>
        private void ActivateMouseEvent()
        {
            MouseHandlingProvider.DeactivateMouseEvaluation();
            doubleClicked = false;

            ResetMouseEvent();
            contextMenuIcon.MouseUp += OnMouseUp;
            eventCounter = 1;
        }

        /// <summary>
        /// Runs on the timer tick. If no double click arrived during the window, the click is
        /// treated as single and a right click is replayed so the context menu opens.
        /// </summary>
        private void EvaluateMouseClicks()
        {
            try
            {
                droppedDown = false;
                if (!doubleClicked)
                {
                    MouseHandlingProvider.ActivateRightMouseClick();
                    droppedDown = true;
                }

                ActivateMouseEvent();
            }
            catch (Exception) { }
        }

        private void OnMenuClosed(object sender, EventArgs e)
        {
            // The menu counts as closed only when the cursor has moved away from the last click. A
            // close caused by a click on the icon itself keeps droppedDown set.
            if (!MouseHandlingProvider.WithinMouseActivityScope)
            {
                droppedDown = false;
            }

        }

        /// <summary>
        /// Handles the outbreak of a left/right click
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">mouse event partameters</param>
        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            // Middle and extra buttons are ignored. The position is stored before any branch so
            // that a replayed click uses it.
            if (e.Button != MouseButtons.Left && e.Button != MouseButtons.Right) return;
            MouseHandlingProvider.LocateCurrentMousePosition();

            if (e.Button == MouseButtons.Right)
            {
                droppedDown = true;
                doubleClicked = false;
                return;
            }

            // A left click while the menu is open only closes the menu and does not start
            // double-click detection.
            if (droppedDown)
            {
                droppedDown = false;
                return;
            }

            DeactivateMouseEvent();
        }
    }
}
