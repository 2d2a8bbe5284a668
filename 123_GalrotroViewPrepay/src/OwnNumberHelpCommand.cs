using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;

namespace Galrotro.View.Prepay
{
    /// <summary>
    /// Command for displaying the own number help screen when no own number is set
    /// </summary>
    public class OwnNumberHelpCommand : ICommand
    {
        /// <summary>
        /// The brandingModel
        /// </summary>
        private readonly IBrandingModel brandingModel = null;

        /// <summary>
        /// The branding model is used on every Execute, so a null argument fails there rather than
        /// here.
        /// </summary>
        public OwnNumberHelpCommand(IBrandingModel brandingModel)
        {
            this.brandingModel = brandingModel;
        }
        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <param name="tag">The tag.</param>
        public void Execute(params object[] tag)
        {
            // Help is shown only when the current branding has no own number; otherwise Execute
            // does nothing.
            if (!this.brandingModel.Branding.HasOwnNumber)
            {
                this.brandingModel.ShowOwnNumberHelp();
            }
        }
    }
}
