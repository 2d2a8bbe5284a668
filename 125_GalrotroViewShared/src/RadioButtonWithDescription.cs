/*
 * A radio button that shows a bold caption label with a description label below it, both drawn
 * inside the button next to the check mark. Text assigned to the button is moved into the caption
 * label, and the button's own text is kept empty. Size or text changes of either label trigger
 * ReflectClientControlSize, which resizes the button to enclose both labels. An empty description
 * is hidden and the button shrinks to the caption alone.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
	public class RadioButtonWithDescription : RadioButton
	{
        private IContainer components;
		private Label radioButtonCaption;
		private Label radioButtonDescription;

		public string Description
		{
			get { return radioButtonDescription.Text; }
			set { radioButtonDescription.Text = value; }
		}

		public RadioButtonWithDescription ()
		{
			InitializeComponent();

            radioButtonCaption.SizeChanged += (sender, e) => ReflectClientControlSize();
            // Clicks on either label are raised as the button's own click, so clicking the words
            // acts like clicking the button itself.
            radioButtonCaption.Click += (sender, e) => OnClick(e);
            radioButtonDescription.SizeChanged += (sender, e) => ReflectClientControlSize();
            radioButtonDescription.Click += (sender, e) => OnClick(e);
            radioButtonDescription.TextChanged += (sender, e) => ReflectClientControlSize();
		}

		protected override void OnTextChanged (EventArgs e)
		{
			base.OnTextChanged (e);

			// Clearing Text below raises this handler again; the empty check stops that second
			// pass from wiping the caption.
			if (String.IsNullOrEmpty (Text))
			{
				return;
			}

			radioButtonCaption.Text = Text;
			Text = String.Empty;
		}

		private void ReflectClientControlSize ()
		{
			// The width is the wider label plus the larger left offset. With the designer values,
			// 115 + 25 gives 140.
			int clientWidth = Math.Max (radioButtonCaption.Width, radioButtonDescription.Width) + Math.Max (radioButtonCaption.Left, radioButtonDescription.Left);

			// Caption at top 2 with height 13 has Bottom 15, so the size becomes 140 by 15 with no
			// description.
			if (radioButtonDescription.Text.Length == 0)
			{
				Size = new Size (clientWidth, radioButtonCaption.Bottom);
				radioButtonDescription.Visible = false;
				return;
			}

			radioButtonDescription.Visible = true;
			// The 2 pixel gap puts the description at top 17. A height of 13 then makes the button
			// 30 high.
			radioButtonDescription.Top = radioButtonCaption.Bottom + 2;
			Size = new Size (clientWidth, radioButtonDescription.Top + radioButtonDescription.Height);
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose ();
			}

			base.Dispose (disposing);
		}

		private void InitializeComponent ()
		{
			this.radioButtonCaption = new System.Windows.Forms.Label ();
			this.radioButtonDescription = new System.Windows.Forms.Label ();
			this.SuspendLayout ();
			// 
			// radioButtonCaption
			// 
			this.radioButtonCaption.AutoSize = true;
			this.radioButtonCaption.Font = new System.Drawing.Font ("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (( byte )( 0 )));
			this.radioButtonCaption.Location = new System.Drawing.Point (24, 2);
			this.radioButtonCaption.Name = "radioButtonCaption";
			this.radioButtonCaption.Size = new System.Drawing.Size (115, 13);
			this.radioButtonCaption.TabIndex = 1;
			this.radioButtonCaption.Text = "";
			// 
			// radioButtonDescription
			// 
			this.radioButtonDescription.AutoSize = true;
			this.radioButtonDescription.Location = new System.Drawing.Point (25, 23);
			this.radioButtonDescription.Name = "radioButtonDescription";
			this.radioButtonDescription.Size = new System.Drawing.Size (114, 13);
			this.radioButtonDescription.TabIndex = 2;
			this.radioButtonDescription.Text = "";
			// 
			// RadioButtonWithDescription
			// 
			this.Text = String.Empty;
			// The check mark is aligned to the top left so it lines up with the caption, not the
			// middle of both labels.
			this.CheckAlign = System.Drawing.ContentAlignment.TopLeft;

			this.Controls.Add (this.radioButtonDescription);
			this.Controls.Add (this.radioButtonCaption);
			this.Name = "RadioButtonWithDescription";
			this.Size = new System.Drawing.Size (142, 40);
			this.ResumeLayout (false);
			this.PerformLayout ();

		}
	}
}
