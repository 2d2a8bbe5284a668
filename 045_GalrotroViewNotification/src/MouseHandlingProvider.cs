using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Galrotro.View.Notification
{
    /// <summary>
    /// Provides comfortable methods to evaluate and manipulate mouse events.
    /// </summary>
    internal static class MouseHandlingProvider
    {
        #region Implementation of infrastructure

        /// <summary>
        /// Specifies the width and height, in pixels, of a small icon.
        /// </summary>
        private const int SM_CXSMICON = 49;

        /// <summary>
        /// Virtual flags
        /// </summary>
        private const uint WM_RBUTTONDOWN = 0x0008,//MOUSEEVENTF_RIGHTDOWN
                          WM_RBUTTONUP = 0x0010,//MOUSEEVENTF_RIGHTUP
                          WM_LBUTTONDOWN = 0x0002,//MOUSEEVENTF_LEFTDOWN
                          WM_LBUTTONUP = 0x0004;//MOUSEEVENTF_LEFTUP

        /// <summary>
        /// Interface for external click simulation
        /// </summary>
        [DllImport("user32.dll")]
        private static extern void mouse_event(uint dwFlags, uint dx, uint dy, uint dwData, IntPtr dwExtraInfo);

        /// <summary>
        /// Requires a system metrics index indicates the screen resolution
        /// </summary>
        /// <param name="nIndex">for ex. SM_CXSMICON</param>
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        private static extern int GetSystemMetrics(int nIndex);

        /// <summary>
        /// Manages the double click scope
        /// </summary>
        private static System.Windows.Forms.Timer mouseTimer;

        /// <summary>
        /// Points to the actual position of the mouse
        /// </summary>
        private static System.Drawing.Point mouseLocation { get; set; }

        /// <summary>
        /// Returns the half time of DoubleClickTimeScope rounded up
        /// </summary>
        private static int MouseDoubleClickTimeScope
        {
            get
            {
                // Half the system double-click time plus one, truncated. For example, 500 ms gives
                // 251 ms.
                double time = SystemInformation.DoubleClickTime / 2.0 + 1;
                return (int)Math.Floor(time);
            }
        }

        #endregion

        #region Public Interface

        /// <summary>
        /// Retrieves if a second mouse click is located within reach of the last mouse click.
        /// </summary>
        public static bool WithinMouseActivityScope
        {
            get
            {
                SetMaximalDistance();
                return DetermineMousePosition();
            }
        }

        /// <summary>
        /// Provides functions, which need to find the correct position of the current mouse cursor
        /// Including: mouse-double-click and drop-down menus
        /// </summary>
        /// <returns>true if two mouse events can be handled as one mouse-double-click</returns>
        private static bool DetermineMousePosition()
        {
            int X = System.Windows.Forms.Cursor.Position.X, Y = System.Windows.Forms.Cursor.Position.Y;

            // The comparison is strict, so a tolerance of 0 on either axis always yields false.
            bool XisInRange = Math.Abs(X - mouseLocation.X) < maxDistances.X,
                 YisInRange = Math.Abs(Y - mouseLocation.Y) < maxDistances.Y;

            return XisInRange && YisInRange;
        }
        private static Point maxDistances = new Point(0, 0);

        /// <summary>
        /// Defines the maximal distance of the mouse positions in pixel
        /// </summary>
        private static void SetMaximalDistance()
        {
            // The tolerances are computed once and cached. They are recomputed only while both are
            // still zero.
            if (maxDistances.X > 0 || maxDistances.Y > 0)
            {
                return;
            }

            int X = GetSystemMetrics(SM_CXSMICON);
            // The vertical tolerance is the space the taskbar takes at the bottom of the primary
            // screen: Bounds.Bottom minus WorkingArea.Bottom, or the horizontal tolerance when
            // that space is zero.
            int Y = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Bottom
                    - System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Bottom;
            if (Y <= 0)
            {
                Y = X;
            }

            maxDistances = new Point(X, Y);
        }

        /// <summary>
        /// Starts the mouse evaluation to avoid double events
        /// </summary>
        public static void ActivateMouseEvaluation()
        {
            // If the timer is already running, it is not restarted, so the window counts from the
            // first release.
            if (mouseTimer == null || mouseTimer.Enabled)
            {
                return;
            }

            mouseTimer.Interval = MouseDoubleClickTimeScope;
            mouseTimer.Enabled = true;
        }

        /// <summary>
        /// Stops the mouse evaluation to avoid double events
        /// </summary>
        public static void DeactivateMouseEvaluation()
        {
            if (mouseTimer == null)
            {
                return;
            }
            
            mouseTimer.Enabled = false;
        }

        /// <summary>
        /// Initiate the required mouse click evaluation
        /// </summary>
        /// <param name="handler">
        /// The function, which will be executed at stopping the mouse evaluation
        /// - it have to use: ActivateLeftMouseClick() or ActivateRightMouseClick()
        /// </param>
        public static void InitializeEvent(EventHandler handler)
        {
            // Replaces the shared timer without disposing the previous one. The handler is
            // expected to end by re-arming through the provider.
            mouseTimer = new System.Windows.Forms.Timer();
            mouseTimer.Enabled = false;
            mouseTimer.Interval = MouseDoubleClickTimeScope;
            mouseTimer.Tick += handler;

            DeactivateMouseEvaluation();
        }

        /// <summary>
        /// Deinitiate the required mouse click evaluation
        /// </summary>
        public static void DeinitializeEvent()
        {
            if (mouseTimer == null)
            {
                return;
            }
            mouseTimer.Enabled = false;
            mouseTimer.Dispose();
            mouseTimer = null;
        }

        /// <summary>
        /// External activation of a left mouse click
        /// </summary>
        public static void ActivateLeftMouseClick()
        {
            // The coordinates are cast unchecked, since negative values can occur on monitors
            // left of or above the primary screen.
            uint mouseX = unchecked((uint)mouseLocation.X),
                 mouseY = unchecked((uint)mouseLocation.Y);

            // Without an absolute or move flag, the coordinates do not move the cursor, so the
            // click happens at the current cursor position.
            mouse_event(WM_LBUTTONDOWN, mouseX, mouseY, 0, IntPtr.Zero);
            mouse_event(WM_LBUTTONUP, mouseX, mouseY, 0, IntPtr.Zero);
        }

        /// <summary>
        /// External activation of a right mouse click
        /// </summary>
        public static void ActivateRightMouseClick()
        {
            uint mouseX = unchecked((uint)mouseLocation.X),
                 mouseY = unchecked((uint)mouseLocation.Y);

            mouse_event(WM_RBUTTONDOWN, mouseX, mouseY, 0, IntPtr.Zero);
            mouse_event(WM_RBUTTONUP, mouseX, mouseY, 0, IntPtr.Zero);
        }

        /// <summary>
        /// Determines the current mouse position
        /// </summary>
        public static Point LocateCurrentMousePosition()
        {
            Point actLocation = System.Windows.Forms.Cursor.Position;

            // X and Y are read from Cursor.Position in two separate reads, so a move in between
            // can mix coordinates.
            mouseLocation = new Point(actLocation.X,
                                      System.Windows.Forms.Cursor.Position.Y);

            return mouseLocation;
        }

        #endregion
    }
}
