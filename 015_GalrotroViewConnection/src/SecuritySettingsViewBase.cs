/*
 * A base for security settings views that keeps the parent control and tests security flags.
 */
namespace Galrotro.View.Connection
{
    using System.Windows.Forms;
    using Galrotro.Data;
    using Galrotro.Gui.Interfaces.Common;

    internal class SecuritySettingsViewBase
    {
        protected Control Parent { get; private set; }

        public SecuritySettingsViewBase(Control parent)
        {
            this.Parent = parent;
        }

        protected bool IsSet(ISecuritySettings securitySettings, Security option)
        {
            // An option made of several flags counts as set only when every one of its bits is
            // set.
            return (securitySettings.Security & option) == option;
        }
    }
}
