/*
 * Bundles the owner form and application name for the dialog that asks how software conflicts
 * should be managed. A fresh result object is created with the arguments, and the caller reads the
 * dialog's answer from it afterwards.
 */
namespace Galrotro.Gui.Model.SoftwareConflicts
{
    using System.Windows.Forms;
    using Galrotro.Gui.Interfaces.Common;

    internal class ChooseConflictManagementOptionArguments : IChooseConflictManagementOptionArguments
    {
        public Form Owner { get; private set; }

        public string ApplicationName { get; private set; }

        public IChooseConflictManagementOptionResult Result { get; private set; }

        internal ChooseConflictManagementOptionArguments(
            Form owner,
            string applicationName)
        {
            this.Owner = owner;
            this.ApplicationName = applicationName;
            this.Result = new ChooseConflictManagementOptionResult();
        }
    }
}
