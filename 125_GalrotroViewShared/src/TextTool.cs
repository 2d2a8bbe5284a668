/*
 * A WinForms tool control with a single text box. Pressing Return calls FinishAction, which sends
 * the edited text to CommandFactory only when it differs from the last set or committed value,
 * then raises OnToolFinished.
 */
using System.Windows.Forms;
using System.Drawing;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
  public class TextTool : CustomToolBase, ITextTool, ITriggerFinishAction, IKeyObject
  {
    #region Private
    /// <summary>
    /// Holds the last text passed to SetText or committed by FinishAction. Text equal to it counts
    /// as unchanged.
    /// </summary>
    private string textBackup;

    private FlowLayoutPanel flowLayout;
    private TextBox textbox;
    #endregion    

    public string Key { get; private set; }

    public TextTool(string key)
    {
      Key = key;
      InitializeComponent();
    }

    #region ITextTool Members

    public void SetText(string text)
    {
      textbox.KeyUp -= TextBox_KeyUp;
      textBackup = text;
      textbox.Text = text;
      textbox.KeyUp += TextBox_KeyUp;
    }

    #endregion

    #region ITriggerFinishAction Members

    public void FinishAction()
    {
      if (textbox.Text == textBackup)
      { return; }

      // When the command is refused, textBackup keeps its old value, so a later Return tries
      // again.
      if (!CommandFactory.CanPerformCommand(this))
      { return; }

      CommandFactory.PerformCommand(this, textbox.Text);
      // Updating the baseline here makes a second Return without edits return early.
      textBackup = textbox.Text;

      OnToolFinished();
    }

    #endregion

    private void TextBox_KeyUp(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Return)
      {
        FinishAction();
      }
    }

    #region Designer code
    private void InitializeComponent()
    {
      this.SuspendLayout();

      flowLayout = new FlowLayoutPanel();
      flowLayout.AutoSize = true;
      flowLayout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      flowLayout.FlowDirection = FlowDirection.TopDown;

      textbox = new TextBox();
      textbox.Width = 200;
      textbox.KeyUp += TextBox_KeyUp;

      flowLayout.Controls.Add(textbox);


      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.AutoSize = true;
      this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      this.BackColor = Color.Transparent;
      this.Controls.Add(this.flowLayout);

      this.ResumeLayout(false);
    }

    #endregion
  }
}
