using System;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.LogEngine;
using Galrotro.View.SecondaryWindows;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// Command for opening Diagnostic window. 
    /// </summary>
    internal sealed class DiagnosticCommand : ICommand
    {
        /// <summary>
        /// This instance of the switching presenter is used to set the owner of the Diagnostic window.
        /// </summary>
        private readonly ISwitchingPresenter switchingPresenter;

        /// <summary>
        /// This instance of the core instance provider is passed down to the Diagnostic form.
        /// </summary>
        private readonly ICoreInstanceProvider coreInstanceProvider;

        /// <summary>
        /// This object is used to update the ABC Services.
        /// </summary>
        private readonly IGuiModel guiModel;

        /// <summary>
        /// This object is holds the control panel logic object used to hadle logic fora control panel.
        /// </summary>
        private readonly IControlPanelLogicModel controlPanelLogic;

        /// <summary>
        /// Shows the diagnostics dialog modally over the active form; any failure goes to the
        /// tracer.
        /// </summary>
        public void Execute(params object[] tag)
        {
            using (var tracer = new Tracer())
            {
                try
                {
                    // A new form is created on every run, so no state carries over between
                    // openings.
                    var diagnosticsForm = new frmHelpDiagnostics(this.controlPanelLogic, this.coreInstanceProvider);
                    diagnosticsForm.ShowDialog(this.switchingPresenter.ActiveForm);
                    // Disposed explicitly because ShowDialog does not dispose; an exception skips
                    // this.
                    diagnosticsForm.Dispose();
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// The program model is accepted but not stored; the GUI model is stored but not used by
        /// Execute.
        /// </summary>
        internal DiagnosticCommand(ISwitchingPresenter switchingPresenter, ICoreInstanceProvider coreInstanceProvider, IProgramModel model, IGuiModel guiModel, IControlPanelLogicModel controlPanelLogic)
        {
            this.switchingPresenter = switchingPresenter;
            this.coreInstanceProvider = coreInstanceProvider;
            this.guiModel = guiModel;
            this.controlPanelLogic = controlPanelLogic;
        }
    }
}
