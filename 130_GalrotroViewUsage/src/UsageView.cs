/*
 * Lays out one control per usage in a top-down panel, or replaces those controls with a web
 * browser showing a URL. ShowUsages rebuilds the usage-to-control dictionary. Update refreshes one
 * control, moving to the UI thread when needed. Clicks run the selection logic, which deselects
 * every other control and copies the state into the usage object. SetMinimumWidth sizes either the
 * usage controls or the panel, and stores the width that ShowUrl later uses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.CommonDialogs;
using Galrotro.Resources;
using Galrotro.View.Shared;
using Galrotro.Gui.View.Usage;


namespace Galrotro.View.Usage
{
    sealed class UsageView : FlowLayoutPanel, IUsageView, IView, IMinimumWidthRequired
    {
        private static UserInterfaceLog logger = UserInterfaceLog.GetLogger();
        private readonly IDisplayResolution displayDimensions;
        /// <summary>
        /// Null until ShowUsages first runs; while it is null, SetMinimumWidth sizes the panel for
        /// the browser instead.
        /// </summary>
        private Dictionary<IUsage, UsageControl> usageControls;
        private WebBrowser browser;
        /// <summary>
        /// Zero means no width has been given yet, and ShowUrl then falls back to 605 pixels for
        /// the browser and the error text.
        /// </summary>
        private int minWidth;

        /// <summary>
        ///   初始化 <see cref="UsageView" /> 类的新实例。
        /// </summary>
        public UsageView(IDisplayResolution displayResolutionProvider)
        {
            displayDimensions = displayResolutionProvider;
            minWidth = 0;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoSize = true;
            
            WrapContents = false;
            FlowDirection = FlowDirection.TopDown;
            BackColor = System.Drawing.Color.White;
            Dock = DockStyle.Fill;
            
            ResumeLayout();
        }

        public void SetMinimumWidth(int width)
        {
            if (usageControls != null)
            {
                foreach (var keyValuePair in usageControls)
                {
                    // Each control's minimum width is the given width minus its horizontal
                    // margins, so 600 with margins of 3 and 3 gives 594; the minimum height stays
                    // 0.
                    keyValuePair.Value.MinimumSize = new System.Drawing.Size(width - keyValuePair.Value.Margin.Size.Width, 0);
                }
            }
            else if (browser != null)
            {
                MinimumSize = new System.Drawing.Size(width - Margin.Size.Width, 400);
            }
            minWidth = width;
        }

        #region IUsageView Members

        public event Action<IUsage> ShowOnlineBill;

        public IUsage SelectedUsage { get; private set; }

        public void ShowUrl(string url)
        {
            // A null URL leaves the current content in place.
            if (url == null)
                return;

            Controls.Clear();
            if (browser != null)
            {  
                SizeChanged -= View_SizeChanged;               
                browser.Dispose(); //We save browser, and reinstancitate again, because when back from online bill page, it doesn't fill all window again, it takes too small size.
                browser = null;
            }
            if (browser == null)
            {
                Size = new System.Drawing.Size(Size.Width, Size.Height + 40); //Without this line, it takes always small part of our view, starting already with 400 miniwidth
                browser = new WebBrowser();
                // The handler is attached once per new browser, after the old one was removed
                // above, so resizing never runs it twice.
                SizeChanged += View_SizeChanged;
            }
                
            try
            {
                // new Uri throws UriFormatException for malformed or relative text, and the catch
                // then shows a red multiline message instead of the browser.
                browser.Url = new Uri(url);
                browser.MinimumSize = new System.Drawing.Size(minWidth != 0 ? minWidth : 605, 400);
                browser.ScrollBarsEnabled = false;
                browser.ScriptErrorsSuppressed = true;
                browser.AllowWebBrowserDrop = false;
                browser.WebBrowserShortcutsEnabled = false;
                Controls.Add(browser);
            }
            catch(UriFormatException)
            {
                var text = new TextBox();
                text.ForeColor = System.Drawing.Color.Red;
                text.Dock = DockStyle.None;
                text.Multiline = true;
                text.Size = new System.Drawing.Size(minWidth != 0 ? minWidth : 605, 100);
                text.Text = string.Format("Wrong Url format, can't show in browser: {0}", url);
                Controls.Add(text);
            }
            // This runs on both the browser path and the error-text path.
            MinimumSize = new System.Drawing.Size(minWidth - Margin.Size.Width, 400);     
        }


        private void View_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the browser filling the panel minus its margins; the handler is attached only
            // while a browser exists.
            browser.Size = Size - Margin.Size;
        }

        public void ShowUsages(IEnumerable<IUsage> usages)
        {
            // A fresh dictionary on each call drops all earlier controls and their selection.
            usageControls = new Dictionary<IUsage, UsageControl>();
            UsageControl uc = null;
            Controls.Clear();

            foreach (IUsage usage in usages)
            {
                uc = Add(usage);
            }
            // With exactly one usage, its control is selected at once, so SelectedUsage is set
            // without a click.
            if (usageControls.Count == 1 && uc!=null)
            {
                OnSelectedUsageChanged(uc);
            }

            Init();
        }

        public void Update(IUsage usage)
        {
            // When called from another thread, the method runs itself again on the UI thread
            // through a synchronous Invoke and then returns.
            if (InvokeRequired)
            {
                Invoke(new SynchronizationDelegate<IUsage>(Update), new object[] { usage });
                return;
            }
            // A usage not shown by the last ShowUsages call is logged as a warning and ignored.
            if (!usageControls.ContainsKey(usage))
            {
                logger.Log(TraceLevel.Warning, "No usage control existing for usage: {0}", usage);
                return;
            }
            usageControls[usage].UpdateContent(usage);
        }

        public void RequestResetConfirmation(System.ComponentModel.CancelEventArgs ce)
        {
            if (InvokeRequired)
            {
                Invoke(new SynchronizationDelegate<System.ComponentModel.CancelEventArgs>(RequestResetConfirmation), new object[] { ce });
                return;
            }

            // Cancel is set when the user declines the question, so the caller goes ahead only on
            // a yes.
            ce.Cancel = !DisplayMessages.DisplayQuestion(Strings.UsagePrefDeleteSessionMess);
            logger.Log(TraceLevel.Info, "User asked to reset usage data={0}", (!ce.Cancel).ToString());
        }



    #endregion

        public void Init()
        {
            Refresh();
        }

    #region IView Members

    bool IView.Visible { get { return Visible; } set { Visible = value; } }

    bool IView.Enabled { get { return Enabled; } set { Enabled = value; } }

    #endregion

        private void OnSelectedUsageChanged(UsageControl uc)
        {
            // Clicking the control that is already selected turns it off, and SelectedUsage keeps
            // its previous value.
            if (uc.Selected)
            {
                logger.Log(TraceLevel.Info,"Deselected current usage control {0}", uc.Usage);
                uc.Selected = false;
            }
            else
            {
                // Before a control is selected, every other selected control is cleared.
                foreach (var kvp in usageControls)
                {
                    if (!ReferenceEquals(kvp.Value, uc) && kvp.Value.Selected)
                    {
                        kvp.Value.Selected = false;
                    }
                }
                uc.Selected = true;
                SelectedUsage = uc.Usage;
                logger.Log(TraceLevel.Info,"Selected usage control {0}", uc.Usage);
            }
            // The model holds the selection (093's IUsageModel): the usage tells it.
            uc.Usage.Selected = uc.Selected;
        }

        private UsageControl Add(IUsage usage)
        {
            var uc = usage.ConnectionType == ServiceType.Mobile
                         ? new MobileUsageControl(usage, displayDimensions.GuiScaleFactor)
                         : new UsageControl(usage, displayDimensions.GuiScaleFactor);

            // The entry must exist before the Update call below, which would otherwise log a
            // warning and skip the control; a duplicate usage makes Dictionary.Add throw.
            usageControls.Add(usage, uc);
            // The panel grows by each control's height because the controls stack top-down.
            Height += uc.Height;
            uc.LeftMouseButtonClick += UsageSelected;
            // Only mobile controls offer the online bill, and their event is passed on as
            // ShowOnlineBill.
            if (uc is MobileUsageControl)
            {
                ((MobileUsageControl) uc).OnlineBillSelected += OnlineBillSelected;
            }

            Update(usage);
            Controls.Add(uc);
            return uc;
        }

        private void OnlineBillSelected(IUsage usage)
        {
            // The event is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null invocation.
            Action<IUsage> handler = ShowOnlineBill;
            if (handler != null)
            {
                handler(usage);
            }
        }

        private void UsageSelected(object sender, EventArgs e)
        {
            // The cast relies on Add wiring this handler only to UsageControl instances.
            var uc = (UsageControl)sender;
            OnSelectedUsageChanged(uc);
        }
    }
}
