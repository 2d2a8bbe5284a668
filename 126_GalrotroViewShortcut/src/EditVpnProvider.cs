/*
 * Provides enable-state handling for a tool bound to programs; only the tool is handed to the base
 * class.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Core.Contracts;
using Galrotro.View.Shared;

namespace Galrotro.View.Shortcut
{
    internal sealed class EditVpnProvider : EnableToolProvider<IProgram>
    {
        public EditVpnProvider(string client, ITool tool, IVpnModel model) : base(tool) { }
    }
}
