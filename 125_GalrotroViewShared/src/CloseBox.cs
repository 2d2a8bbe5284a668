/*
 * Shows a clickable close image inside a user control and raises Close when the image is clicked.
 * While AutoPosition is true, the control moves itself near its parent's top-right corner each
 * time it gets a parent, or it or its parent is resized.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Galrotro.View.Shared
{
	public class CloseBox : UserControl
	{
		private PictureBox closeBox;

		public CloseBox()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			closeBox = new PictureBox( ) {
				AutoSize = true,
				SizeMode = PictureBoxSizeMode.AutoSize,
				Image = Resources.Images.close_notification,
				TabStop = false,
				Location = new Point( 0, 0 )
			};
			closeBox.Click += new EventHandler( OnClose );

			this.AutoPosition = true;
			this.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.Size = new Size( closeBox.Width + 1, closeBox.Height );
			this.Controls.AddRange( new Control[] { this.closeBox } );
		}

		protected override void OnParentChanged( EventArgs e )
		{
			base.OnParentChanged( e );

			if( this.Parent == null ) return;

			// Listening to the parent's Resize keeps the control at the corner as the parent
			// changes size.
			this.Parent.Resize += new EventHandler( this.ParentResize );
			DoAutoPosition();
		}

		private void DoAutoPosition()
		{
			if( this.Parent == null )
				return;

			if( AutoPosition ) {
				// Position with an equal amount of space between top and right
				int margin = ( this.Parent.Height - this.Height ) / 2;
				// With parent height 40 and control height 20, the margin is 10; with parent width
				// 300 and control width 24, X is 266.
				this.Location = new Point( this.Parent.Width - margin - this.Width, margin );
			}
		}

		private void ParentResize( object sender, EventArgs e )
		{
			DoAutoPosition();
		}

		protected override void OnResize( EventArgs e )
		{
			base.OnResize( e );

			DoAutoPosition();
		}

		private void OnClose( object sender, EventArgs e )
		{
			if( Close != null ) 
				Close( this, e );
		}
		
		public event EventHandler Close;

		/// <summary>
		/// Determines if the AutoPosition positioning algorithm is applied.
		/// </summary>
		public bool AutoPosition { get; set; }
	}
}
