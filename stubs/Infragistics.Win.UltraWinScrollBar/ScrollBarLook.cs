// Stand-in for Infragistics' Infragistics.Win.UltraWinScrollBar.ScrollBarLook, written from the callers: the
// look of a control's scroll bars, kept with its serialized settings.
using System;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinScrollBar
{
    [Serializable]
    public class ScrollBarLook : SubObjectBase
    {
        public ScrollBarLook() { Appearance = new Appearance(); }

        [NonSerialized] private Appearance appearance;

        public Appearance Appearance { get { return appearance; } set { appearance = value; } }
    }
}
