/*
 * A prepay page that shows either a web page or a panel of button groups, never both. Each Display
 * method first calls ClearView, which removes and disposes whichever child exists. The width
 * passed to SetMinimumWidth is stored and applied again after new content is added. The minimum
 * height depends on whether a browser is present.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.Prepay
{
  internal sealed class CustomizedView : UserControl, IPrepayPageView, IMinimumWidthRequired
  {

    private ButtonGroupPanel buttonGroupPanel;
    private WebBrowser browser;
    private int minWidth;
    private const int defaultBrowserWidth = 605;

    public CustomizedView()
    {
      InitializeComponent();
    }

    private void InitializeComponent()
    {
      this.Dock = System.Windows.Forms.DockStyle.Top;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.White;
    }

    public void DisplayHtml(Uri uri)
    {
      SuspendLayout();
      ClearView();

      browser = new WebBrowser();
      // The browser's minimum width is the stored width, or 605 when none has been set; its
      // minimum height is 400.
      browser.MinimumSize = new System.Drawing.Size(minWidth != 0 ? minWidth : defaultBrowserWidth, 400);
      browser.ScrollBarsEnabled = false;
      browser.ScriptErrorsSuppressed = true;
      browser.AllowWebBrowserDrop = false;
      browser.WebBrowserShortcutsEnabled = false;
      Controls.Add(browser);
      SetMinimumWidth(minWidth);

      ResumeLayout();
      // Navigation starts only after the browser has been added and layout has resumed.
      browser.Navigate(uri);
    }

    public void DisplayButtonGroups(IList<ICustomViewGroup> groups)
    {
      SuspendLayout();
      ClearView();
      buttonGroupPanel = new ButtonGroupPanel();
      buttonGroupPanel.SetupPanel(groups);

      // For example, four rows give a height of 200, and an empty or null group list gives 0.
      Height = buttonGroupPanel.PanelHeight;
      Controls.Add(buttonGroupPanel);
      SetMinimumWidth(minWidth);
      ResumeLayout();
    } 

    public void Init()
    {
    }

    private void ClearView()
    {
      if (buttonGroupPanel != null)
      {
        Controls.Remove(buttonGroupPanel);
        buttonGroupPanel.Dispose();
        buttonGroupPanel = null;
      }

      if (browser != null)
      {
        Controls.Remove(browser);
        browser.Dispose();
        browser = null;
      }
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

    public void SetMinimumWidth( int width )
    {
      var size = 400;
      if (browser == null)
      {
        size = 0;
      }
      // Margin.Size.Width is the sum of the left and right margins. For example, a width of 700
      // with margins of 3 and 3 gives 694 by 401 with a browser, or 694 by 1 without one.
      MinimumSize = new System.Drawing.Size( width - Margin.Size.Width, size + 1 );
      // DisplayHtml relies on this stored value and calls this method again after creating the
      // browser, so the minimum height rises to 401.
      minWidth = width;
    }
  }
}
