// Stand-in for Infragistics' Infragistics.Win.UltraWinToolTip (UltraToolTipManager, UltraToolTipInfo), written
// from the callers: tooltips set per control, shown with a Windows Forms ToolTip.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolTip
{
    public class UltraToolTipInfo
    {
        public UltraToolTipInfo() { Enabled = DefaultableBoolean.Default; }

        public UltraToolTipInfo(string toolTipText, ToolTipImage toolTipImage, string toolTipTitle, DefaultableBoolean enabled)
        {
            ToolTipText = toolTipText;
            ToolTipImage = toolTipImage;
            ToolTipTitle = toolTipTitle;
            Enabled = enabled;
        }

        public string ToolTipText { get; set; }
        public string ToolTipTitle { get; set; }
        public ToolTipImage ToolTipImage { get; set; }
        public DefaultableBoolean Enabled { get; set; }
    }

    public class UltraToolTipManager : Component
    {
        private readonly ToolTip toolTip = new ToolTip();
        private readonly Dictionary<Control, UltraToolTipInfo> infos = new Dictionary<Control, UltraToolTipInfo>();
        private ToolTipDisplayStyle displayStyle;

        public UltraToolTipManager() { }

        public UltraToolTipManager(IContainer container) : this()
        {
            if (container != null) container.Add(this);
        }

        public bool Enabled
        {
            get { return toolTip.Active; }
            set { toolTip.Active = value; }
        }

        public ToolTipDisplayStyle DisplayStyle
        {
            get { return displayStyle; }
            set { displayStyle = value; toolTip.IsBalloon = value == ToolTipDisplayStyle.BalloonTip; }
        }

        public UltraToolTipInfo GetUltraToolTip(Control control)
        {
            UltraToolTipInfo info;
            // The new info is only stored, so changing it shows nothing until SetUltraToolTip is
            // given it. Infragistics applies changes to the returned info at once.
            if (!infos.TryGetValue(control, out info)) infos[control] = info = new UltraToolTipInfo();
            return info;
        }

        /// <summary>Shows the info's text when the mouse rests on the control (nothing when the info is disabled).</summary>
        public void SetUltraToolTip(Control control, UltraToolTipInfo info)
        {
            infos[control] = info;
            bool show = info != null && info.Enabled != DefaultableBoolean.False;
            toolTip.SetToolTip(control, show ? info.ToolTipText : null);
            // Title and icon are set on the one shared ToolTip, so the last call sets them for
            // every control. Infragistics keeps them per control.
            if (show && !string.IsNullOrEmpty(info.ToolTipTitle)) toolTip.ToolTipTitle = info.ToolTipTitle;
            toolTip.ToolTipIcon = !show ? ToolTipIcon.None : info.ToolTipImage == ToolTipImage.Error ? ToolTipIcon.Error
                : info.ToolTipImage == ToolTipImage.Warning ? ToolTipIcon.Warning : info.ToolTipImage == ToolTipImage.Info ? ToolTipIcon.Info
                : ToolTipIcon.None;
        }

        public void ResetUltraToolTip(Control control)
        {
            infos.Remove(control);
            toolTip.SetToolTip(control, null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) toolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}
