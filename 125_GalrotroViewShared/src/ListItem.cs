/*
 * Base for a rounded list entry that carries a typed Item and a Group that only code inside the
 * assembly can set. Registered UIElements can swallow left clicks while they hold the mouse. The
 * Selected flag picks the colour that fills the rounded background before the border is drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    public abstract class ListItem<T> : RoundedBorderControl, IUIAware
    {
        public ListGroupContainer<T> Group
        {
            get;            
            internal set;
        }

        public T Item
        {
            get;
            set;
        }

        public bool IsSelectable
        {
            get;
            set;
        }

        protected ListItem()
        {
            InitializeComponent();
        }

        protected ListItem(T item)
        {
            // Item is assigned before InitializeComponent, so setup code, including derived
            // overrides, can already read it.
            Item = item;
            InitializeComponent();        
        }
        
        /// <summary>
        /// Runs from the constructor before derived constructor bodies, so overrides must not rely
        /// on state those bodies set.
        /// </summary>
        protected virtual void InitializeComponent()
        {
            SuspendLayout();

            InitializeSubComponents();

            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Radius = 10;
            IsSelectable = true;
            
            ResumeLayout(false);
            PerformLayout();
        }

        protected abstract void InitializeSubComponents();

        private List<UIElement> uiElements;

        /// <summary>
        /// The list is created on first use, and adding the same element twice keeps both entries.
        /// </summary>
        public void Register(UIElement uiElement)
        {
            if (uiElements == null)
            {
                uiElements = new List<UIElement>();
            }
            uiElements.Add(uiElement);
        }

        protected override void InvokeLeftMouseButtonClick(EventArgs e)
        {
            if (uiElements != null)
            {
                foreach (UIElement uiElement in uiElements)
                {
                    // A single element that handles clicks and holds the mouse capture is enough
                    // to suppress the LeftMouseButtonClick event.
                    if (uiElement.HandlesClick && uiElement.MouseCaptured)
                    {
                        return;
                    }
                }
            }
            base.InvokeLeftMouseButtonClick(e);
        }

        private bool selected;

        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.Repaint)]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        public bool Selected
        {
            get { return selected; }
            set { OnSelectedChanged(value); }
        }

        protected virtual void OnSelectedChanged(bool s)
        {
            // When the item is not selectable, the assignment is dropped, no repaint happens, and
            // selected keeps its last value.
            if (!IsSelectable)
            {
                return;
            }

            selected = s;
            Refresh();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            // create path
            GraphicsPath roundedRectangleForeground = CreateBackgroundPath();
            if(roundedRectangleForeground != null)
            {
                // The fill stays inside the DrawingRectangle path, so the corners outside the
                // rounding keep the base background.
                Color c = selected ? Appearance.SelectedColor : Appearance.ControlBackColor;
           
                // fill background rectangle
                using (SolidBrush b = new SolidBrush(c))
                {
                    e.Graphics.FillPath(b, roundedRectangleForeground);
                }
                
                roundedRectangleForeground.Dispose();
            }
        }

        protected virtual GraphicsPath CreateBackgroundPath()
        {
            return CreateRoundedRectangle(DrawingRectangle);
        }
                
        public virtual void ResetItem()
        {
            Item = default(T);
        }
    }
}
