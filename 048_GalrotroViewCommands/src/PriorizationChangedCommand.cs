/*
 * Command that enables or disables the up and down priorization tools, based on the list position
 * passed as the first argument.
 */
using Galrotro.Contracts.Common;

namespace Galrotro.View.Commands
{
    sealed class PriorizationChangedCommand : ICommand
    {
        readonly ITool priorizationUpTool;
        readonly ITool priorizationDownTool;

        public PriorizationChangedCommand(ITool priorizationUpTool, ITool priorizationDownTool)
        {
            this.priorizationUpTool = priorizationUpTool;
            this.priorizationDownTool = priorizationDownTool;
        }

        #region ICommand Members

        public void Execute(params object[] tag)
        {
            ListPosition position = (ListPosition)tag[0];
            // Both tools are enabled first, so a position without a flag undoes any disabling left
            // from an earlier call.
            priorizationUpTool.Enabled = true;
            priorizationDownTool.Enabled = true;

            // The position is tested as flags. If both AtTop and AtBottom are set, both tools end
            // up disabled. If neither is set, both stay enabled.
            if ((position & ListPosition.AtTop) == ListPosition.AtTop)
            {
                priorizationUpTool.Enabled = false;
            }

            if ((position & ListPosition.AtBottom) == ListPosition.AtBottom)
            {
                priorizationDownTool.Enabled = false;
            }
        }

        #endregion
    }
}
