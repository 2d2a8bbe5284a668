namespace Galrotro.View.AdvancedView
{
using System;

using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;

/// <summary>
/// Makes the application menu's tool for a program: a button registered with the toolbar under the
/// program's name, showing its name, tooltip and image, that starts the program when clicked.
/// </summary>
internal sealed class ApplicationButtonMenuToolFactory
{
	private readonly Toolbar toolbar;
	private readonly Action<IProgram> startProgram;

	public ApplicationButtonMenuToolFactory(Toolbar toolbar, Action<IProgram> startProgram)
	{
		this.toolbar = toolbar;
		this.startProgram = startProgram;
	}

	public IMenuTool CreateApplicationButtonMenuTool(IProgram program)
	{
		var tool = new ToolbarButton(program.ProgramName, this.toolbar);
		tool.Decoration.Caption = program.Name;
		tool.Decoration.TooltipTitle = program.TooltipTitle;
		tool.Decoration.Tooltip = program.Tooltip;
		tool.Decoration.Image = program.Image;
		tool.ClickAction = () => this.startProgram(program);
		return tool;
	}
}
}
