using Galrotro.Gui.Interfaces.View;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.Common;

namespace Galrotro.View.Options
{
    /// <summary>
    /// Implementation Class for "Diagnostics" Options Dialog Box
    /// </summary>
    internal class DiagnosticsPresenter : DialogPagePresenterBase<IDiagnosticsView, IDiagnosticsModel>
    {
        //--------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        internal DiagnosticsPresenter(IDiagnosticsView page, IDiagnosticsModel model) : base(page, model, OptionPresenterNames.Diagnostics)
        {
        }

        //--------------------------------------------------
        public override void DialogResultOk()
        {
        }
    }
}
