using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.View.Shared;

namespace Galrotro.View.Shortcut
{
  /// <summary>
  /// This control is the container for a list of programs.
  /// </summary>
  internal sealed class ProgramGroupContainer : ListGroupContainer<IProgram>
  {
    /// <summary>
    /// The tooltips of the views, which each program's control takes.
    /// </summary>
    private readonly IManagedToolTipLogicModel managedToolTip;

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ProgramGroupContainer"/> class.
    /// </summary>
    /// <param name="managedToolTip">The tooltips of the views.</param>
    public ProgramGroupContainer(IManagedToolTipLogicModel managedToolTip)
    {
      this.managedToolTip = managedToolTip;
      // Checkbox and button indicators are handled by the base container for each item added.
      AutomaticIndicator = true;
      Dock = DockStyle.Fill;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// This method adds a program to this container.
    /// </summary>
    /// <param name="program">Program to be added.</param>
    public void Add(IProgram program)
    {
      ProgramControl ctrl = new ProgramControl(program, managedToolTip);
      // A click opens the settings of the program the control shows at that moment, whatever is
      // selected: the view's UpdateProgramList hands a control another program, and the control's
      // UpdateContent enables the button after that program's type.
      ctrl.ButtonClick += (sender, e) => OnSettingsButtonClick(ctrl.Item);
      // The button stays visible even when it is disabled, so every row has the same layout.
      ctrl.IsButtonVisible = true;
      Controls.Add(ctrl);
    }

    /// <summary>
    /// Updates the program in this control.
    /// </summary>
    /// <param name="program">Program to be updated.</param>
    public void UpdateProgram(IProgram program)
    {
      // The cast assumes that every control in this container was created by Add. If the program
      // is not in the container, ControlOf's result decides what happens.
      ProgramControl ctrl = (ProgramControl)ControlOf(program);
      ctrl.UpdateContent();
    }

    /// <summary>
    /// This method deletes a program in this container.
    /// </summary>
    /// <param name="program">Program to be deleted.</param>
    public void Delete(IProgram program)
    {
      ProgramControl ctrl = (ProgramControl)ControlOf(program);
      Controls.Remove(ctrl);
      // Removing the selected program's control would leave a selection that no longer exists, so
      // listeners are told that nothing is selected.
      if (SelectedItem == program)
      {
        OnSelectedItemChanged(null);
      }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// This method is called when the associated item's button has been clicked.
    /// </summary>
    /// <param name="program">Program whose button has been clicked.</param>
    private void OnSettingsButtonClick(IProgram program)
    {
      OnSelectedItemChangeSettings(program);
    }

    #endregion
  }
} // Galrotro.View.Shortcut
