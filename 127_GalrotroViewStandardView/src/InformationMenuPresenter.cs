using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;
using System.Collections.Generic;

namespace Galrotro.View.StandardView
{
	/// <summary>
	/// Presenter for Information Button Menu
	/// It is responsible for creating and passing menu to view.
	/// </summary>
    /// <remarks>
    /// Information Button Menu (i.e partial View) is residing inside another View (i.e IStandardView).
    /// This is tightly coupled with IStandardView.
    /// </remarks>
	sealed class InformationMenuPresenter
	{
		/// <summary>
		/// Builds the drop-down eagerly in the constructor; every shortcut program becomes one menu
		/// item, even when the view cannot take the menu.
		/// </summary>
		public InformationMenuPresenter(IStandardView view, IOpCoButtonInstancesManager opCoButtonInstancesManager, ICoreInstanceProvider coreInstanceProvider, IConnectionRequiredCheckModel connectionRequiredCheck)
		{
			var ui = coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
			var programs = ui.GetShortcuts(L0Destination.Location, new[] { L0ApplicationType.Shortcut });
			var programToToolStripMenuItemConvertor = new ProgramToToolStripMenuItemConverter(ui, connectionRequiredCheck);

			// Copies the shortcuts into a list so they are enumerated only once; an empty result
			// yields an empty menu.
			var available = new List<IProgram>(programs);
			ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
			foreach (var program in available)
			{
				ToolStripMenuItem menuItem = programToToolStripMenuItemConvertor.Convert(program);
				// Registered under ProgramName, so two programs with the same name reach the
				// manager with the same key.
				opCoButtonInstancesManager.Add(program.ProgramName, new ToolStripMenuItemToolAdapter(menuItem));
				contextMenuStrip.Items.Add(menuItem);
			}

			// A view without ISetInformationButtonMenu never receives the menu, but the items are
			// already registered with the manager above.
			var settable = view as ISetInformationButtonMenu;
			if (settable == null) return;

			settable.SetInformationButtonMenu(contextMenuStrip);
		}
	}
}
