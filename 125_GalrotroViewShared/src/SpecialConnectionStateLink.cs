/*
 * A link-style element that reflects a special connection state, driven by one update strategy per
 * service type. UpdateFromConnection picks the strategy for the connection's service mode, lets it
 * read the connection, and copies its visibility, state and text. Hovering shows a hand cursor for
 * any non-None state. Only AvailableNetworks also gets a tooltip and a bold underlined font, which
 * leaving restores to plain underline. With AutoSize on, text changes resize the element to the
 * measured text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using JetBrains.Annotations;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Resources;

namespace Galrotro.View.Shared
{
	public sealed class SpecialConnectionStateLink : UIElement
	{
        /// <summary>
        /// Keyed by service type. A mode with no entry hides the link.
        /// </summary>
        private readonly IDictionary <ServiceType, ILinkUpdateStrategy> strategies;

		public SpecialState SpecialState { get; private set; }

		private bool autoSize;

		/// <summary>
		/// When set, the link takes the size of its text.
		/// </summary>
		public bool AutoSize
		{
			get { return autoSize; }
			set
			{
				autoSize = value;
				AdjustSize();
			}
		}

		internal override bool MouseCaptured
		{
			get
			{
				// The hit area keeps the client rectangle's position and height but narrows its
				// width to the drawn text plus one pixel. A pointer beyond the end of the text
				// therefore does not count as over the link.
				Point position = Parent.PointToClient(Control.MousePosition);
				Rectangle area = ClientRectangle;
				area.Width = (int)Graphics.MeasureString(Text, Font).Width + 1;

				return area.Contains(position);
			}
		}

        public void SetStrategy ([NotNull] ILinkUpdateStrategy strategy)
        {
            // Adds or replaces the strategy for its own Mode, so a later call for the same mode
            // overrides the default.
            strategies [strategy.Mode] = strategy;
        }

        public void UpdateFromConnection (Gui.Interfaces.Common.IMainConnection connection)
        {
            ILinkUpdateStrategy strategy;

            if (!strategies.TryGetValue (connection.ServiceMode, out strategy))
            {
                Visible = false;

                SpecialState = SpecialState.None;
                
                return;
            }

            // The strategy must update first, since its Visible, SpecialState and Text are read
            // from the connection it just processed.
            strategy.UpdateFrom (connection);

            Visible      = strategy.Visible;
            SpecialState = strategy.SpecialState;
	        Text         = strategy.Text;
        }

		protected override void OnMouseEnter ()
		{
		    base.OnMouseEnter ();

			if (SpecialState == SpecialState.None)
			{
				return;
			}

            Parent.Cursor = Cursors.Hand;

			if (SpecialState != SpecialState.AvailableNetworks)
			{
				return;
			}

			TooltipText = Strings.WlanAvailableNetworksTooltip;
			Font = new Font (Font, FontStyle.Bold | FontStyle.Underline);
		}

		protected override void OnMouseLeave ()
		{
			base.OnMouseLeave ();

		    Parent.Cursor = Cursors.Default;

			if (SpecialState != SpecialState.AvailableNetworks)
			{
				return;
			}

			TooltipText = null;
			Font = new Font (Font, FontStyle.Underline);
		}

		protected override void OnTextChanged (EventArgs e)
		{
			base.OnTextChanged (e);
			AdjustSize ();
		}

		private void AdjustSize ()
		{
			// Empty text keeps the previous size instead of measuring to nothing.
			if (autoSize && !string.IsNullOrEmpty (Text))
			{
				Size = TextRenderer.MeasureText (Text, Font);
			}
		}

		protected override void OnVisibleChanged (bool value)
		{
			base.OnVisibleChanged (value);

            if (value)
            {
                return;
            }

		    // Hiding the link while the pointer is over it would otherwise leave the parent
		    // showing the hand cursor.
		    Parent.Cursor = Cursors.Default;
		}

		public SpecialConnectionStateLink (Control parent, IManagedToolTipLogicModel managedToolTip)
			:
				base (parent, managedToolTip)
		{
            // Only Mobile and Cdma have strategies at first; any other mode stays hidden until
            // SetStrategy adds one.
            strategies = new Dictionary <ServiceType, ILinkUpdateStrategy>
                {
                    {ServiceType.Mobile, new DefaultalvoZoUpdateStrategy (ServiceType.Mobile)},
                    {ServiceType.Cdma, new DefaultalvoZoUpdateStrategy (ServiceType.Cdma)}
                };
		}

	}
}
