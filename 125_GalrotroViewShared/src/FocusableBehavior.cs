/*
 * Draws a focus rectangle on a control when it holds focus and a host says focus cues should show.
 * On each paint, subscribers to OnGetShowFocusCues receive a callback through which they set that
 * flag. The rectangle is then drawn in FocusColor over FocusCuesRectangle or, when that is empty,
 * the whole client area. Focus changes, UI cue changes and changes to the colour or rectangle
 * request a repaint through Invalidate.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    public class FocusableBehavior : ControlBehaviorBase, IBehavior
    {
        /// <summary>
        /// Subscribers are handed a setter rather than returning a value. With no subscriber the
        /// flag keeps its last value, which starts false, so no cue is drawn.
        /// </summary>
        public event Action<Action<bool>> OnGetShowFocusCues;
        private bool showFocusCues;
        private Color focusColor;
        private Rectangle focusCuesRectangle;

        public Color FocusColor
        {
            get { return focusColor; }
            set
            {
                if (focusColor == value)
                {
                    return;
                }

                focusColor = value;
                Invalidate();
            }
        }

        public Rectangle FocusCuesRectangle
        {
            get { return focusCuesRectangle; }
            set
            {
                if (focusCuesRectangle == value)
                {
                    return;
                }

                focusCuesRectangle = value;
                Invalidate();
            }
        }

        public FocusableBehavior()
        {
            focusColor = Color.Black;
        }

        public override void Attach(Control c)
        {
            Control = c;
            // Attaching makes the control reachable by Tab, so it can gain the focus the cues
            // depend on.
            Control.TabStop = true;

            Control.Paint += PaintFocusCues;
            Control.GotFocus += FocusHasChanged;
            Control.LostFocus += FocusHasChanged;
            Control.Disposed += ControlDisposed;
            Control.ChangeUICues += UICuesChanged;
        }


        public override void Detach()
        {
            Control.Paint -= PaintFocusCues;
            Control.GotFocus -= FocusHasChanged;
            Control.LostFocus -= FocusHasChanged;
            Control.Disposed -= ControlDisposed;
            Control.ChangeUICues -= UICuesChanged;

            Control = null;
        }

        protected virtual void UICuesChanged(object sender, UICuesEventArgs e)
        {
            // Only cue changes that concern focus or keyboard display trigger a repaint.
            if (e.ChangeFocus || e.ChangeKeyboard)
            {
                Invalidate();
            }
        }

        protected virtual void FocusHasChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        protected virtual void PaintFocusCues(object sender, PaintEventArgs e)
        {
            // Asked before the attachment checks, so the flag is refreshed on every paint even
            // when nothing is drawn.
            InvokeOnGetShowFocusCues();

            if (!IsAttached)
            {
                return;
            }

            if (Control.IsDisposed)
            {
                return;
            }

            if (!showFocusCues)
            {
                return;
            }

            // ContainsFocus is also true when a child of the control has focus.
            if (!Control.ContainsFocus)
            {
                return;
            }

            var drawingRectangle = focusCuesRectangle.IsEmpty ? Control.ClientRectangle : focusCuesRectangle;

            ControlPaint.DrawFocusRectangle(e.Graphics, drawingRectangle, focusColor, Control.BackColor);
        }

        private void InvokeOnGetShowFocusCues()
        {
            var onGetShowFocusCues = OnGetShowFocusCues;
            if (onGetShowFocusCues != null)
            {
                onGetShowFocusCues(sf =>
                {
                    showFocusCues = sf;
                });
            }
        }
    }
}
