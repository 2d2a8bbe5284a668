/*
 * Hosts a borderless window that stacks a title view, a shortcut bar and optional plugin controls
 * at a fixed width and sizes itself to the lowest control. It paints its own background in three
 * layers: white behind the title, a vertical gradient down to the shortcut bar, and a grey border.
 * System commands are intercepted so that maximize becomes restore and close goes through the
 * view's close handling. Presenters are told about view switches through SendNotification. The
 * application menu must be built with GenerateApplicationMenu before help requests can show it.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Platform;
using Galrotro.View.Shared;
using Appearance = Galrotro.View.Shared.Appearance;


#endregion

namespace Galrotro.View.StandardView
{
    internal sealed partial class View : BorderlessForm, IStandardView, IStandardViewNotification, IStandardViewPlugin
    {
        #region Private fields

        /// <summary>
        /// Fixed width shared by the form and every plugin added through AddPlugin.
        /// </summary>
        private const int DefaultWidth = 550;
        private const int BorderWidth = 7;

        private IContainer components;
        private readonly IBrandingView brandingView;
        private readonly ITitleView titleView;
        private readonly IPreferredConnectionView preferredConnectionView;
        private readonly IShortcutBarView shortcutsView;
        /// <summary>
        /// Bottom-most control; ResizeView sets the form height to its Bottom. It starts as the
        /// shortcut bar and is replaced by each added plugin.
        /// </summary>
        private Control lastControl;
        private ContextMenuStrip contextMenuStrip;
        private TableLayoutPanel tableLayoutPanel;

        #endregion

        #region Public Events

        /// <summary>
        /// Raised by NotifyPresenterAboutSwitch, both before a view switch and from
        /// DisableNotification.
        /// </summary>
        public event Action SendNotification;
        #endregion

        #region Public properties

        /// <summary>
        /// When set, closing runs this command instead of just hiding the form.
        /// </summary>
        public ICommand CloseCommand { get; set; }

        #endregion

        #region Public methods

        public View(IBrandingView brandingView, ITitleView titleView,
            IPreferredConnectionView preferredConnectionView, 
            IShortcutBarView shortcutsView, 
            IEnumerable<IMessageHandler> messageHandlers)
        {
            ViewType = L0StartupWindowType.StandardWindow;
            this.brandingView = brandingView;
            this.titleView = titleView;
            this.preferredConnectionView = preferredConnectionView;
            this.shortcutsView = shortcutsView;
            // Set before any plugin is added so ResizeView always has a control to measure.
            lastControl = this.shortcutsView.UserControl;
            InitializeComponent();

            IsActiveView = false;
            // Close requests raised through CloseView, including the intercepted system close, end
            // up in OnCloseTheView.
            CloseView += OnCloseTheView;

            RegisterMessageHandler(messageHandlers);

            // The form stays hidden until a caller shows it through the IDialogView members.
            Visible = false;
        }

        #endregion
        
        #region Handle Form events

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.Style |= (0x00080000);   // This setting provides the system menu
                cp.Style |= 0x00020000;     // This setting provides the Min button
                return cp;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The finally block makes sure the base form is disposed even if disposing the
            // component container throws.
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// These three mouse handlers map press, move and release onto the base class's drag
        /// sequence: BeginDrag, then DoDrag, then EndDrag.
        /// </summary>
        private void ClientMouseMove(object sender, MouseEventArgs e)
        {
            DoDrag();
        }

        private void ClientMouseUp(object sender, MouseEventArgs e)
        {
            EndDrag();
        }

        private void ClientMouseDown(object sender, MouseEventArgs e)
        {
            BeginDrag();
        }
        #endregion

        #region Manage controlls in the layout

        public IDisplayResolution DisplayDimensions { get; set; }

        public void AddPlugin(IUserControl plugin)
        {
            // A null plugin is ignored and the layout stays as it is.
            if (plugin == null)
                return;

            Controls.Add(plugin.UserControl);
            // Listening to Resize lets the form grow or shrink when the plugin changes height.
            plugin.UserControl.Resize += ClientResize;
            
            // Each plugin is placed directly under the shortcut bar, not under a previously added
            // plugin.
            plugin.UserControl.Location = new Point(0, shortcutsView.UserControl.Bottom);
            plugin.UserControl.Width = DefaultWidth;
            lastControl = plugin.UserControl;
            ResizeView();
        }

        #endregion
        /// <summary>
        /// Width stays fixed and height follows the last control. For example, a lastControl.Bottom
        /// of 420 gives a 550 x 420 form.
        /// </summary>
        private void ResizeView()
        {
            Size = new Size(DefaultWidth, lastControl.Bottom);
        }

        #region Internal methods
        void NotifyPresenterAboutSwitch()
        {
            // With no subscribers, the event is null and nothing is raised.
            if (SendNotification != null)
            {
                SendNotification();
            } 
        }

        protected override void SwitchView(object sender, GenericEventArgs<L0StartupWindowType> e)
        {
            // The presenter is notified before the base class performs the switch.
            NotifyPresenterAboutSwitch();
            base.SwitchView(sender, e);
        }
        #endregion

        #region Painting

        private void ClientResize(object sender, EventArgs e)
        {
            ResizeView();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Order matters: the gradient overlays the area below the title, and the border is
            // drawn last so nothing covers it.
            base.OnPaintBackground(e);
            PaintTopBackground(e);
            PaintGradient(e);
            PaintBorder(e);
        }

        private void PaintBorder(PaintEventArgs e)
        {
            // The border covers only the area from the top down to the shortcut bar, not any
            // plugin area below. The 1 is subtracted because DrawRectangle draws its right and
            // bottom edges one pixel past the given size.
            Rectangle fillRectangle = new Rectangle(0, 0, Width - 1, shortcutsView.UserControl.Bottom - 1);
            using (Pen borderPen = new Pen(Color.FromArgb(194, 194, 194)))
            {
                e.Graphics.DrawRectangle(borderPen, fillRectangle);
            }
        }

        private void PaintGradient(PaintEventArgs e)
        {
            // The gradient fills from the title's bottom to the shortcut bar's bottom. For
            // example, with those at 60 and 300, the rectangle starts at y 60 and is 239 high.
            Rectangle fillRectangle = new Rectangle(0, titleView.UserControl.Bottom, Width - 1, shortcutsView.UserControl.Bottom - 1 - titleView.UserControl.Bottom);

            using (Brush backgroundBrush = new LinearGradientBrush(fillRectangle, Appearance.GradientStartColor, Appearance.GradientEndColor, LinearGradientMode.Vertical)) e.Graphics.FillRectangle(backgroundBrush, fillRectangle);

        }

        private void PaintTopBackground(PaintEventArgs e)
        {
            // A white band from the top of the form down to the bottom of the title view.
            Rectangle fillRectangle = new Rectangle(0, 0, Width - 1, titleView.UserControl.Bottom);

            using (Brush backgroundBrush = new SolidBrush(Color.White)) e.Graphics.FillRectangle(backgroundBrush, fillRectangle);
        }
        #endregion

        #region On mouse resize
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            FormWindowState x = WindowState;

            // While minimized, the shortcut bar gets a solid white background. Otherwise it is
            // transparent so the painted gradient shows through.
            if (x == FormWindowState.Minimized)
            {
                shortcutsView.UserControl.BackColor = Color.White;
            }
            else
            {
                shortcutsView.UserControl.BackColor = Color.Transparent;
            }

            // Passing true also invalidates child controls, so they repaint with the new
            // background.
            Invalidate(true);
        }
        #endregion

        #region On Close The View

        void OnCloseTheView(object sender, EventArgs e)
        {
            // A CloseCommand takes precedence; without one, the window is only hidden, not closed.
            if(CloseCommand != null)
                CloseCommand.Execute(null);
            else
                Visible = false;
        }
        
        #endregion

        public override string HelpContext
        {
            // The help context is the name of the standard window type.
            get { return L0StartupWindowType.StandardWindow.ToString();}
        }

        #region IStandardView Members

        public void DisableNotification()
        {
            // This only raises SendNotification; there is no separate disabled state.
            NotifyPresenterAboutSwitch();
        }

        public void GenerateApplicationMenu(IEnumerable<IMenuTool> menuitems)
        {
            // Every call builds a new menu that replaces the previous one.
            contextMenuStrip = new ContextMenuStrip();
            
            foreach (IMenuTool menuTool in menuitems)
            {
                // The local copy gives each click handler its own tool, not the loop variable.
                IMenuTool tool = menuTool;
                ToolStripMenuItem tsItem = new ToolStripMenuItem(menuTool.Decoration.Caption, menuTool.Decoration.Image, (sender, e) => tool.InvokeToolClick());
                contextMenuStrip.Items.Add(tsItem);
            }
            
            UserControlBox.HelpBox.ContextMenuStrip = contextMenuStrip;
        }


        protected override void OnHelpRequested(System.Windows.Forms.HelpEventArgs hevent)
        {
            // Both the help key and the help button show the application menu, so
            // GenerateApplicationMenu must have run first.
            ShowContextMenu();
        }

        protected override void OnHelpButtonClicked(CancelEventArgs e)
        {
            ShowContextMenu();
        }

        protected override void WndProc(ref Message m)
        {
            // Turn a maximize request into a restore, and route the close
            // command to the view's own close handling instead of closing the form.
            const long WM_SYSCOMMAND = 0x0112;
            const long SC_MAXIMIZE = 0xF030;    //code for form maximize
            const long SC_CLOSE = 0xF060;       //code for form close
            const long SC_RESTORE = 0xF120;     //code for form restore

            if (m.Msg == WM_SYSCOMMAND)
            {
                // Both checks run on the same message. Whatever is left after rewriting is still
                // passed on to the base WndProc.
                if (m.WParam == (IntPtr)SC_MAXIMIZE)
                {
                    m.WParam = (IntPtr)SC_RESTORE;
                }

                if (m.WParam == (IntPtr)SC_CLOSE)//When user click closing icon
                {
                    m.WParam = IntPtr.Zero;//Set so the form is not closed.
                    OnCloseView();
                }

            }
            base.WndProc(ref m);
        }

        void ShowContextMenu()
        {
            // Opens the menu 5 pixels right of and below the help box's top-left corner.
            contextMenuStrip.Show(UserControlBox.HelpBox, 5, 5);
        }

        public int ProcessId
        {
            // Reads the id from the running process on each access.
            get { return Process.GetCurrentProcess().Id; }
        }
        #endregion

        #region Explicit interface methods
        /// <summary>
        /// These explicit IDialogView members forward to the form's own members of the same name.
        /// </summary>
        void IDialogView.ShowInSystrayOnly()
        {
            ShowInSystrayOnly();
        }

        void IDialogView.BringToFront()
        {
            BringToFront();
        }

        void IDialogView.Show()
        {
            Show();
        }

        void IDialogView.Hide()
        {
            Hide();
        }

        Point IDialogView.WindowsLocation
        {
            get
            {
                return WindowsLocation;
            }
            set
            {
                WindowsLocation = value;
            }
        }

        string IDialogView.Name
        {
            get { return Name; }
        }

        string IDialogView.Header
        {
            // A header set through IDialogView becomes the form's caption text.
            set { Text = value; }
        }

        bool IDialogView.IsActiveView
        {
            get
            {
                return IsActiveView;
            }
            set
            {
                IsActiveView = value;
            }
        }
        #endregion
    }
}
