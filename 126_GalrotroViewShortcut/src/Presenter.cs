using System;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Core.Contracts;
using Galrotro.Gui.View.Shortcut;
using Galrotro.View.Shared;

namespace Galrotro.View.Shortcut
{
  /// <summary>
  /// Implement the program presenter.
  /// </summary>
  internal sealed class Presenter : FunctionProviderBase<IEnhancedProgramView, IProgramModel>, IPriorizable, IProgramPresenter
  {
    #region Constants

    /// <summary>
    /// Destination for programs to be shown in the shortcut menu: the list the program model (057) moves and
    /// positions programs in.
    /// </summary>
    private const L0Destination DestinationSelection = (L0Destination.Tab | L0Destination.ShortCut);

    #endregion

    #region Fields

    /// <summary>
    /// Model controlling locking of application.
    /// </summary>
    private readonly ILockingModel lockingModel;

    /// <summary>
    /// The RibbonTab with controls for the Shortcut tab.
    /// </summary>
    private readonly ShortcutsRibbonTab shortcutsRibbonTab;

    /// <summary>
    /// The core's GUI separation, which the settings dialogs take.
    /// </summary>
    private readonly IL2CoreGuiSeparation coreGuiSeparation;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="Presenter"/> class.
    /// </summary>
    /// <param name="coreInstanceProvider">Provider of the core's GUI separation.</param>
    /// <param name="view">View controlled by presenter.</param>
    /// <param name="model">Model containing controlled data.</param>
    /// <param name="displayName">name of the function.</param>
    /// <param name="lockingModel">The locking model to be used.</param>
    /// <param name="toolbar">Toolbar class to be used.</param>
    public Presenter(ICoreInstanceProvider coreInstanceProvider, IEnhancedProgramView view, IProgramModel model, string displayName, ILockingModel lockingModel, IToolbar toolbar)
      : base(view, model, displayName)
    {
      coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
      // Both the locking model and the program model can trigger a locking check, so the same
      // handler is attached to each.
      this.lockingModel = lockingModel;
      this.lockingModel.LockingChanged += LockingChanged;
      Model.GetLocking += LockingChanged;
      // The ribbon tab is kept in its own field, because the delete tool is reached through it
      // later.
      Function = shortcutsRibbonTab = new ShortcutsRibbonTab(toolbar);
    }

    #endregion

    #region Protected Methods for FunctionProviderBase

    /// <summary>
    /// This method is called when the associated function has been changed.
    /// </summary>
    /// <param name="function">Function that is being changed.</param>
    protected override void OnFunctionChanged(IFunction function)
    {
      base.OnFunctionChanged(function);
      if (function == null)
      {
        return;
      }

      // The tab is shown only when the model enables this function. A null function is skipped
      // because there is nothing to show or hide.
      function.Visible = Model.IsFunctionEnabled;
    }

    #endregion

    #region IPriorizable Members

    #region Event Handlers

    /// <summary>
    /// This method is called when a program has been moved.
    /// </summary>
    /// <param name="pce">Event information about the change in priorization.</param>
    private void ProgramMoved(PriorizationChangedEventArgs<IProgram> pce)
    {
      IMoveable<IProgram> moveableModel = (IMoveable<IProgram>)Model;
      // The view moves the row first. After that the up/down buttons are set from the item's new
      // position, for example disabling "up" once the item is first.
      View.ProgramMoved(pce.Direction, pce.Item);
      View.UpdateUpDownPanel(moveableModel.PositionOf(pce.Item));
    }

    #endregion

    #endregion

    #region IProgramPresenter Members

    #region Event Handlers

    /// <summary>
    /// This method is called when the selected program has changed.
    /// </summary>
    /// <param name="program">The program now selected.</param>
    /// <remarks>
    /// As a side effect, the event responder for ProgramModel.SelectedProgramChanged is called, too.
    /// </remarks>
    private void SelectedProgramChanged(IProgram program)
    {
      IMoveable<IProgram> moveableModel = (IMoveable<IProgram>)Model;
      View.UpdateUpDownPanel(moveableModel.PositionOf(program));
      DeleteShortcutTool deleteShortcutTool = shortcutsRibbonTab.ShortcutsGroup.DeleteShortcutTool;
      // Delete is allowed only for a selected program that is not provider-supplied (IsOpCo). With
      // no selection, it is disabled.
      deleteShortcutTool.Enabled = ((program != null) && (!program.IsOpCo));
    }
        
    #endregion

    #region Protected Methods for PresenterBase

    /// <summary>
    /// Do the specific presenter actions that take place when the view is activated.
    /// </summary>
    protected override void Activate()
    {
      View.Init();
      // The list shows only programs whose destination matches Start, Shortcut or OpCo.
      View.UpdateProgramList(Model.GetVisibleProgramsFor(DestinationSelection));
      // The up/down panel starts as if the list had a single position. It is corrected once a
      // program is selected.
      View.UpdateUpDownPanel(ListPosition.Only);
      // The base activation runs before the handlers below are attached, so any events it raises
      // do not reach this presenter.
      base.Activate();
      IMoveable<IProgram> moveableModel = (IMoveable<IProgram>)Model;
      moveableModel.Moved += ProgramMoved;
      Model.ProgramAdded += ProgramAdded;
      Model.ProgramUpdated += ProgramUpdated;
      Model.ProgramDeleted += ProgramDeleted;
      Model.TooltipChanged += ProgramUpdated;
      Model.ShowAsShortcutChanged += ModelShowAsShortcutChanged;
      View.SelectedProgramChanged += SelectedProgramChanged;
      View.ShowAsShortcutChanged += ViewShowAsShortcutChanged;
      View.ShowSettingsDialog += ShowSettingsDialog;
      View.MoveSelectedItem += Move;
      // Every handler attached here is removed in Deactivate. Keep the two lists matched, or a
      // handler is attached twice or left behind after the view closes.
      Model.ProgramListUpdated += UpdateProgramList;
    }

    /// <summary>
    /// This method does the defined deactivation work.
    /// </summary>
    protected override void Deactivate()
    {
      base.Deactivate();
      IMoveable<IProgram> moveableModel = (IMoveable<IProgram>)Model;
      moveableModel.Moved -= ProgramMoved;
      Model.ProgramAdded -= ProgramAdded;
      Model.ProgramUpdated -= ProgramUpdated;
      Model.ProgramDeleted -= ProgramDeleted;
      Model.TooltipChanged -= ProgramUpdated;
      Model.ShowAsShortcutChanged -= ModelShowAsShortcutChanged;
      View.SelectedProgramChanged -= SelectedProgramChanged;
      View.ShowAsShortcutChanged -= ViewShowAsShortcutChanged;
      View.ShowSettingsDialog -= ShowSettingsDialog;
      View.MoveSelectedItem -= Move;
      Model.ProgramListUpdated -= UpdateProgramList;
      // The program order is worked out only after the handlers are removed, so the view does not
      // react to the reordering while it is inactive.
      Model.DetermineProgramSequence();
    }

    #endregion

    /// <summary>
    /// This method is called when the program list is updated.
    /// </summary>
    private void UpdateProgramList()
    {
      View.UpdateProgramList(Model.GetVisibleProgramsFor(DestinationSelection));
    }

    /// <summary>
    /// This method is called to show the setttings dialog.
    /// </summary>
    /// <param name="program">The program to change.</param>
    private void ShowSettingsDialog(IProgram program)
    {
      // Temporarily deactivate the event handler to avoid reentrancy
      View.ShowSettingsDialog -= ShowSettingsDialog;
      SettingsDialogPresenter presenter = new SettingsDialogPresenter(coreGuiSeparation, program);
      // This cast requires the program model to also implement IVpnSettingsModel. If it does not,
      // an InvalidCastException is thrown before the handler below is attached again.
      bool dialogResult = presenter.ShowDialog((IVpnSettingsModel)Model);
      // Reestablish event handler
      View.ShowSettingsDialog += ShowSettingsDialog;
      // If the dialog is cancelled, the program is left unchanged.
      if (!dialogResult)
      {
        return;
      }

      ChangeProgramSettings(program, presenter);
    }

    /// <summary>
    /// This method is called when the view indicates that its view of the "ShowAsShortcut" flag should be changed.
    /// </summary>
    /// <param name="pe">Event information about program to change.</param>
    private void ViewShowAsShortcutChanged(CheckedStateChangedEventArgs<IProgram> pe)
    {
      Model.ChangeShowAsShortcut(pe.Item, pe.Checked);
    }

    /// <summary>
    /// This method is called when the model indicates that the "ShowAsShortcut" flag of a program has been changed.
    /// </summary>
    private void ModelShowAsShortcutChanged()
    {
      // The whole list is rebuilt, because the change can add the program to the shown list or
      // remove it.
      View.UpdateProgramList(Model.GetVisibleProgramsFor(DestinationSelection));
    }

    /// <summary>
    /// This method is called when a program has been deleted.
    /// </summary>
    /// <remarks>
    /// As a side effect, the event responder for ProgramModel.SelectedProgramChanged is called, too.
    /// </remarks>
    private void ProgramDeleted()
    {
      View.UpdateProgramList(Model.GetVisibleProgramsFor(DestinationSelection));
    }

    /// <summary>
    /// This method is called when a program has been updated.
    /// </summary>
    /// <param name="program">The program that changed.</param>
    private void ProgramUpdated(IProgram program)
    {
      DeleteShortcutTool deleteShortcutTool = shortcutsRibbonTab.ShortcutsGroup.DeleteShortcutTool;
      // The delete tool is re-evaluated here because an update can change whether the program is
      // provider-supplied.
      deleteShortcutTool.Enabled = ((program != null) && (!program.IsOpCo));
      View.UpdateProgram(program);
    }

    /// <summary>
    /// This method is called when a program has been added.
    /// </summary>
    /// <remarks>
    /// As a side effect, the event responder for ProgramModel.SelectedProgramChanged is called, too.
    /// </remarks>
    private void ProgramAdded()
    {
      View.UpdateProgramList(Model.GetVisibleProgramsFor(DestinationSelection));
    }

    /// <summary>
    /// <summary>
    /// This method transfers the changes from the settings dialog to the program item.
    /// </summary>
    /// <param name="prog">Program for which the dialog was performed.</param>
    /// <param name="presenter">Presenter containing results of dialog.</param>
    private void ChangeProgramSettings(IProgram prog, SettingsDialogPresenter presenter)
    {
      // A null value means "not changed", so only the fields the dialog returned are written.
      // Integration options are always written.
      if (prog != null)
      {
        if (presenter.Label != null)
        {
          Model.ChangeLabel(prog, presenter.Label);
        }
        if (presenter.Parameters != null)
        {
          Model.ChangeParameters(prog, presenter.Parameters);
        }
        if (presenter.Tooltip != null)
        {
          Model.ChangeTooltip(prog, presenter.Tooltip);
        }
        Model.SetIntegrationOptions(prog, presenter.Options);
        if (presenter.ProgramPath != null)
        {
          // The program path is changed last, after the label, parameters, tooltip and options
          // have been applied to the program.
          Model.ChangeProgram(prog, presenter.ProgramPath);
        }
      }
    }

    /// <summary>
    /// This method is called when a locking flag has changed.
    /// </summary>
    private void LockingChanged()
    {
      // "Shortcut" is the key this page is locked under. When it is locked, both the ribbon
      // function and the view are disabled.
      Function.IsEnabled = !lockingModel.LockView("Shortcut");
      View.Enabled = Function.IsEnabled;
    }

    #endregion

    #region IProgramPresenter Members

    /// <summary>
    /// This method is called when the user wants to create a new program.
    /// </summary>
    public void CreateNewProgram()
    {
      SettingsDialogPresenter presenter = new SettingsDialogPresenter(coreGuiSeparation);
      presenter.ShowDialogAddProgram();
      // A program is created from whatever path the dialog returns, and the dialog's result is not
      // checked here.
      IProgram program = Model.NewProgram(presenter.ProgramPath);
      ChangeProgramSettings(program, presenter);
    }

    /// <summary>
    /// This method deletes the selected program.
    /// </summary>
    public void DeleteProgram()
    {
      Model.DeleteProgram(View.SelectedProgram);
    }

    /// <summary>
    /// This method moves a program in the program list.
    /// </summary>
    /// <param name="direction">Move the program up or down?</param>
    public void Move(PriorizationDirection direction)
    {
      IMoveable<IProgram> moveableModel = (IMoveable<IProgram>)Model;
      // The move acts on the view's current selection. The Moved event then updates the view
      // through ProgramMoved.
      moveableModel.Move(direction, View.SelectedProgram);
    }

    #endregion
  }
}
