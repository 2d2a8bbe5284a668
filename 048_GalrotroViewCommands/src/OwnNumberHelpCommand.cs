using Galrotro.LogEngine;
using Galrotro.View.Commands;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// Command implementation for OwnNo
    /// </summary>
    public class OwnNumberHelpCommand : ICommand
    {
        /// <summary>
        /// Initializes the instance of OwnNumberHelpCommand class.
        /// </summary>
        /// <param name="brandingModel">Branding model</param>
        public OwnNumberHelpCommand(IBrandingModel brandingModel)
        {
            this.brandingModel = brandingModel;
        }

        /// <summary>
        /// Execute the command only if no own number is available
        /// </summary>
        /// <param name="tag">Not used</param>
        public void Execute(params object[] tag)
        {
            // When an own number is present this does nothing, so the help appears only while the
            // branding lacks one.
            if (!brandingModel.Branding.HasOwnNumber)
                brandingModel.ShowOwnNumberHelp();
        }

        /// <summary>
        /// Assigned once in the constructor. It is never null-checked, so a null model makes
        /// Execute throw.
        /// </summary>
        private readonly IBrandingModel brandingModel;
    }
}
