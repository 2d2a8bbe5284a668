/*
 * Shows three mutually exclusive switching choices as radio buttons, each under its own
 * description label, in a top-down flow panel placed in the inherited panelContainer.
 * SwitchingOption turns the radio state into a SwitchingOptions value and back. The six-text
 * constructor runs the parameterless one first, so the controls exist before their texts are
 * replaced.
 */
using System;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.View.AbcHelp
{
    internal class SwitchingOptionsBase : AbcHelpBase
    {
        #region Private properties

        private Label labelAllowOption;
        private RadioButton radioButtonAllow;
        private Label labelDontAllowOption;
        private RadioButton radioButtonDontAllow;
        private Label labelPromptOption;
        private RadioButton radioButtonPrompt;
        private FlowLayoutPanel flowLayoutPanel1;
        
        #endregion

        #region Public properties

        internal SwitchingOptions SwitchingOption
        {
            get
            {
                // Prompt is the fallback: it is returned whenever neither Allow nor NotAllow is
                // checked, including when no button is checked at all.
                return radioButtonAllow.Checked
                           ? SwitchingOptions.Allow
                           : radioButtonDontAllow.Checked ? SwitchingOptions.NotAllow : SwitchingOptions.Prompt;
            }
            set
            {
                switch (value)
                {
                    case SwitchingOptions.Allow:
                        radioButtonAllow.Checked = true;
                        break;
                    case SwitchingOptions.Prompt:
                        radioButtonPrompt.Checked = true;
                        break;
                    case SwitchingOptions.NotAllow:
                        radioButtonDontAllow.Checked = true;
                        break;
                    default:
                        // Only the three listed values are accepted; anything else, such as an
                        // unnamed cast number, throws.
                        throw new ArgumentOutOfRangeException("value");
                }
            }
        }
        #endregion

        #region Constructors

        internal SwitchingOptionsBase()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Descriptions go into the labels and titles go into the radio buttons, for example
        /// allowDescription above the Allow button.
        /// </summary>
        internal SwitchingOptionsBase(string allowDescription, string allowTitle, string notAllowDescription, string notAllowTitle, string promptDescription, string promptTitle)
            : this()
        {
            labelAllowOption.Text = allowDescription;
            radioButtonAllow.Text = allowTitle;
            labelDontAllowOption.Text = notAllowDescription;
            radioButtonDontAllow.Text = notAllowTitle;
            labelPromptOption.Text = promptDescription;
            radioButtonPrompt.Text = promptTitle;      
        }


        #endregion

        #region Private methods

        /// <summary>
        /// Controls are added in the order Allow, Prompt, DontAllow, which sets their top-down
        /// display order regardless of field order. All three buttons share one container, so
        /// checking one clears the others.
        /// </summary>
        private void InitializeComponent()
        {
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.labelAllowOption = new System.Windows.Forms.Label();
            this.radioButtonAllow = new System.Windows.Forms.RadioButton();
            this.labelDontAllowOption = new System.Windows.Forms.Label();
            this.radioButtonDontAllow = new System.Windows.Forms.RadioButton();
            this.labelPromptOption = new System.Windows.Forms.Label();
            this.radioButtonPrompt = new System.Windows.Forms.RadioButton();
            this.panelContainer.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelContainer
            // 
            this.panelContainer.Controls.Add(this.flowLayoutPanel1);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.labelAllowOption);
            this.flowLayoutPanel1.Controls.Add(this.radioButtonAllow);
            this.flowLayoutPanel1.Controls.Add(this.labelPromptOption);
            this.flowLayoutPanel1.Controls.Add(this.radioButtonPrompt);
            this.flowLayoutPanel1.Controls.Add(this.labelDontAllowOption);
            this.flowLayoutPanel1.Controls.Add(this.radioButtonDontAllow);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(489, 320);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // labelAllowOption
            // 
            this.labelAllowOption.AutoSize = true;
            this.labelAllowOption.Location = new System.Drawing.Point(3, 10);
            this.labelAllowOption.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.labelAllowOption.Name = "labelAllowOption";
            this.labelAllowOption.Size = new System.Drawing.Size(85, 13);
            this.labelAllowOption.TabIndex = 0;
            this.labelAllowOption.Text = "labelAllowOption";
            // 
            // radioButtonAllow
            // 
            this.radioButtonAllow.AutoSize = true;
            this.radioButtonAllow.Location = new System.Drawing.Point(3, 26);
            this.radioButtonAllow.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
            this.radioButtonAllow.Name = "radioButtonAllow";
            this.radioButtonAllow.Size = new System.Drawing.Size(104, 17);
            this.radioButtonAllow.TabIndex = 1;
            this.radioButtonAllow.TabStop = true;
            this.radioButtonAllow.Text = "radioButtonAllow";
            this.radioButtonAllow.UseVisualStyleBackColor = true;
            // 
            // labelPromptOption
            // 
            this.labelPromptOption.AutoSize = true;
            this.labelPromptOption.Location = new System.Drawing.Point(3, 63);
            this.labelPromptOption.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.labelPromptOption.Name = "labelPromptOption";
            this.labelPromptOption.Size = new System.Drawing.Size(93, 13);
            this.labelPromptOption.TabIndex = 2;
            this.labelPromptOption.Text = "labelPromptOption";
            // 
            // radioButtonPrompt
            // 
            this.radioButtonPrompt.AutoSize = true;
            this.radioButtonPrompt.Location = new System.Drawing.Point(3, 79);
            this.radioButtonPrompt.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
            this.radioButtonPrompt.Name = "radioButtonPrompt";
            this.radioButtonPrompt.Size = new System.Drawing.Size(112, 17);
            this.radioButtonPrompt.TabIndex = 3;
            this.radioButtonPrompt.TabStop = true;
            this.radioButtonPrompt.Text = "radioButtonPrompt";
            this.radioButtonPrompt.UseVisualStyleBackColor = true;
            // 
            // labelDontAllowOption
            // 
            this.labelDontAllowOption.AutoSize = true;
            this.labelDontAllowOption.Location = new System.Drawing.Point(3, 116);
            this.labelDontAllowOption.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.labelDontAllowOption.Name = "labelDontAllowOption";
            this.labelDontAllowOption.Size = new System.Drawing.Size(108, 13);
            this.labelDontAllowOption.TabIndex = 4;
            this.labelDontAllowOption.Text = "labelDontAllowOption";
            // 
            // radioButtonDontAllow
            // 
            this.radioButtonDontAllow.AutoSize = true;
            this.radioButtonDontAllow.Location = new System.Drawing.Point(3, 132);
            this.radioButtonDontAllow.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
            this.radioButtonDontAllow.Name = "radioButtonDontAllow";
            this.radioButtonDontAllow.Size = new System.Drawing.Size(127, 17);
            this.radioButtonDontAllow.TabIndex = 5;
            this.radioButtonDontAllow.TabStop = true;
            this.radioButtonDontAllow.Text = "radioButtonDontAllow";
            this.radioButtonDontAllow.UseVisualStyleBackColor = true;
            // 
            // SwitchingOptionsBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "SwitchingOptionsBase";
            this.panelContainer.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
