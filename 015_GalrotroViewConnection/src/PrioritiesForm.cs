/*
 * Builds a window that hosts a PrioritiesView and turns its buttons into command requests. Each
 * button is bound to a fixed key wrapped in a KeyObjectMock. When clicked, that key is passed to
 * CommandFactory.PerformCommand, which decides what runs, so the form holds no list or selection
 * state of its own. A presenter drives the hosted view through the View property.
 */
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Connection 
{
    internal partial class PrioritiesForm : Form
    {
        internal PrioritiesForm(IManagedToolTipLogicModel managedToolTip, IDisplayResolution displayResolutionProvider)
        {
            this.displayResolutionProvider = displayResolutionProvider;
            this.InitializeComponent();

            // this is not done in the .designer file because it has to be visible in visual studio
            this.buttonEditPrompts.Size = new Size(40, 70);

            this.buttonEditPrompts.HoveringBehavior.Appearance = new ControlAppearance { Image = Images.Edit_Prompts_32x32, HasBorder = true };
            
            // In design mode the view and click handlers are skipped, so View stays null there.
            if (this.DesignMode) return;
            
            view = new PrioritiesView(managedToolTip, this.displayResolutionProvider);
            view.Dock = DockStyle.Top;
            this.panelViewPlaceholder.Controls.Add(view);
            // The minimum width is set after the view is added and docked, tying it to the
            // placeholder's current width.
            view.SetMinimumWidth(this.panelViewPlaceholder.Width);

            this.AddClickHandler(this.buttonHome, "PrioritiesRibbonTab.Location.Home");
            this.AddClickHandler(this.buttonAbroad, "PrioritiesRibbonTab.Location.Abroad");
            this.AddClickHandler(this.buttonSelectalvoZo, "PrioritiesRibbonTab.Networks.Mobile");
            this.AddClickHandler(this.buttonSelectWiFi, "PrioritiesRibbonTab.Networks.WiFi");
            this.AddClickHandler(this.buttonAddSettings, "PrioritiesRibbonTab.Connections.Add");
            this.AddClickHandler(this.buttonRemoveSettings, "PrioritiesRibbonTab.Connections.Delete");
            this.buttonEditPrompts.Click += (sender, e) =>
                {
                    CommandFactory.PerformCommand(new KeyObjectMock("PrioritiesRibbonTab.Prompts.Edit"));
                };
        }

        private void AddClickHandler(Button button, string key)
        {
            // One key object is created per button and captured, so every click passes the same
            // instance.
            var keyObject = new KeyObjectMock(key);

            button.Click += (sender, e) =>
                {
                    CommandFactory.PerformCommand(keyObject);
                };
        }
    }
}
