/*
 * Builds the application-button menu from the accessory shortcuts whose type is Application. Each
 * shortcut becomes a menu tool whose click starts the program through the connection-required
 * check. Each tool is registered under its program name and appended to the caller's list. That
 * list then goes to both the advanced and the standard view.
 */
namespace Galrotro.View.AdvancedView
{
using System.Collections.Generic;

using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;

internal sealed class ApplicationButtonMenuPresenter
{
	private IConnectionRequiredCheckModel connectionRequiredCheck;
	private IQualaliaProgramsHandler qualaliaProgramsHandler;

	public ApplicationButtonMenuPresenter(IAdvancedView view, IStandardView standardView, Toolbar toolbar,
		IList<IMenuTool> menuItems, IOpCoButtonInstancesManager opCoButtonInstancesManager,
		ICoreInstanceProvider coreInstanceProvider,
		IConnectionRequiredCheckModel connectionRequiredCheck)
	{
		this.qualaliaProgramsHandler = coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
		this.connectionRequiredCheck = connectionRequiredCheck;

		IList<IProgram> programs = qualaliaProgramsHandler.GetShortcuts(
			Galrotro.Base.Contracts.L0Destination.Accessories,
			new [] { Galrotro.Base.Contracts.L0ApplicationType.Application } );

		// The callback routes every start through the connection check instead of launching the
		// program directly.
		ApplicationButtonMenuToolFactory factory =
			new ApplicationButtonMenuToolFactory(toolbar,
				program => { this.connectionRequiredCheck.StartProgram(program); } );

		// Loops over a copy of the returned list, so changes to the handler's own list cannot
		// disturb this loop.
		foreach (IProgram program in new List<IProgram>(programs))
		{
			IMenuTool menuTool = factory.CreateApplicationButtonMenuTool(program);
			opCoButtonInstancesManager.Add(program.ProgramName, new GenericToolAdapter(menuTool));
			menuItems.Add(menuTool);
		}

		view.GenerateApplicationMenu(menuItems);
		// The standard window shows the same items in the menu of its help box.
		standardView.GenerateApplicationMenu(menuItems);
	}
}
}
