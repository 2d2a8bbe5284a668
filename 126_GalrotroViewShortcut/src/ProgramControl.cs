using System;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Resources;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.View.Shared;

namespace Galrotro.View.Shortcut
{
  /// <summary>
  /// This control defines a program shown in the shorcut.
  /// </summary>
  internal sealed class ProgramControl : OrderedListItem<IProgram>
  {
    #region Constants

    /// <summary>
    /// Width of the program's image.
    /// </summary>
    public const int ImageWidth = 24;

    /// <summary>
    /// Height of the program's image.
    /// </summary>
    public const int ImageHeight = 24;

    /// <summary>
    /// Default height of this control.
    /// </summary>
    private const int DefaultHeight = 58;

    /// <summary>
    /// Default minimal height of this control.
    /// </summary>
    private const int DefaultMinimumHeight = 58;

    /// <summary>
    /// Height of a setting control when shown.
    /// </summary>
    private const int DefaultSettingHeight = 24;

    #endregion

    /// <summary>
    /// The tooltips of the views.
    /// </summary>
    private readonly IManagedToolTipLogicModel managedToolTip;

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ProgramControl"/> class.
    /// </summary>
    /// <param name="program">Program shown in this control</param>
    /// <param name="managedToolTip">The tooltips of the views.</param>
    public ProgramControl(IProgram program, IManagedToolTipLogicModel managedToolTip)
      : base(program)
    {
      this.managedToolTip = managedToolTip;
      // The content is set here so the control shows the program's name, image and check state as
      // soon as it is built, before it is added to any container.
      UpdateContent();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Updates the content of this control.
    /// </summary>
    public void UpdateContent()
    {
      // Every field is reassigned on each call, so this method can be called again after the model
      // changes a program and the control shows the new values.
      ImageSize = new Size(ImageWidth, ImageHeight);
      Text = Item.Name;
      Image = Item.Image;
      Checked = Item.ShowAsShortcut;
      IsCheckboxEnabled = Item.ShowAsShortcutEnabled;
      // Only executables, database queries and composites get a settings button that works.
      // Documents, web links and any other type get a disabled button.
      switch (Item.ProgramType)
      {
        case L0ApplicationType.Document:
        case L0ApplicationType.Web:
          IsButtonEnabled = false;
          break;
        case L0ApplicationType.Executable:
        case L0ApplicationType.DatabaseQuery:
        case L0ApplicationType.Composite:
          IsButtonEnabled = true;
          break;
        default:
          IsButtonEnabled = false;
          break;
      }
      // Set tooltip only if one is available
      if (Item.HasToolTip)
      {
        // When the program has no tooltip, nothing is set here, so any tooltip set by an earlier
        // call stays on the control.
        managedToolTip.SetToolTip(this, Item.Tooltip);
      }
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// This method initializes the appearance of this control.
    /// </summary>
    protected override void InitializeComponent()
    {
      // Suppress painting while we are initializing the control
      SuspendLayout();
      base.InitializeComponent();
      // Global
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      Radius = 10;
      Size = new System.Drawing.Size(605, DefaultHeight);
      // OrderedListItem
      IndicatorMode = IndicatorMode.ButtonAndCheckBox;
      CheckBoxText = Strings.ShowProgramAsShortcut;
      // Continue painting
      ResumeLayout(false);
      PerformLayout();
    }

    /// <summary>
    /// The check box does not check itself (OrderedListItem): a click flips it here, so the owner gets the
    /// state the user asked for.
    /// </summary>
    protected override void OnCheckedChanged()
    {
      Checked = !Checked;
      base.OnCheckedChanged();
    }

    /// <summary>
    /// This method is called when the parent has changed.
    /// </summary>
    /// <param name="e">Event information about this event.</param>
    protected override void OnParentChanged(EventArgs e)
    {
      // The base handler runs first, so anything it does on a parent change happens before the
      // size limits below are applied.
      base.OnParentChanged(e);
      if (Parent == null)
      {
        // The control has been disconnected from the parent => nothing to do
        return;
      }
      // Make the control as wide as the parent
      int width = Parent.Width;
      // Minimum and maximum widths both equal the parent's width, so the control always fills the
      // row. Its height can range only between the two constants, which are both 58 and so fix it.
      MinimumSize = new Size(width, DefaultMinimumHeight);
      MaximumSize = new Size(width, DefaultHeight);
      // The inner controls are laid out again because the width has just changed.
      RepositionControls();
    }

    #endregion
  }
} // Galrotro.View.Shortcut
