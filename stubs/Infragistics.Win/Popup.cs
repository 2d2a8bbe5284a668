// Stand-in for Infragistics' Infragistics.Win.IPopupItem and PopupInfo, written from the callers: something a
// drop-down button can show below itself and close again.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win
{
    public interface IPopupItem
    {
        event EventHandler Closed;
        void Show(PopupInfo info);
        void Close();
        bool IsDisplayed { get; }
        Control SourceControl { get; }
    }

    /// <summary>Where a pop-up is asked to show: the screen point under its owner.</summary>
    public class PopupInfo
    {
        public PopupInfo(Control owner, Point preferredLocation)
        {
            Owner = owner;
            PreferredLocation = preferredLocation;
        }

        public Control Owner { get; private set; }
        public Point PreferredLocation { get; private set; }
    }
}
