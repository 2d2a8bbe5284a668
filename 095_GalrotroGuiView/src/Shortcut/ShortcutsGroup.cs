namespace Galrotro.Gui.View.Shortcut
{
	using Galrotro.Gui.Interfaces.View;
	using Galrotro.View.Shared;

	/// <summary>
	/// Holds all tools in the group tools ribbon tab.
	/// </summary>
	internal sealed class ShortcutsGroup : Group
	{
		/// <summary>
		/// The group key is prefixed with the tab key, keeping it distinct from other groups.
		/// </summary>
		private const string MyKey = "ShortcutsRibbonTab.Shortcuts";

		/// <summary>
		/// Initializes a new instance of the <see cref="ShortcutsGroup"/> class.
		/// </summary>
		internal ShortcutsGroup(IToolbar toolbar)
			: base(MyKey)
		{
			this.Caption = Resources.Strings.StrProgramGroup;
			NewShortcutTool = new NewShortcutTool(toolbar);
			DeleteShortcutTool = new DeleteShortcutTool(toolbar);
			// The list holds the same instances as the two properties, so code reaching a tool
			// through either path acts on one object.
			this.AllTools = new System.Collections.Generic.List<Gui.Interfaces.Common.ITool>
			                {
			                	NewShortcutTool,
			                	DeleteShortcutTool
			                };
		}

		internal NewShortcutTool NewShortcutTool { get; private set; }

		internal DeleteShortcutTool DeleteShortcutTool { get; private set; }
	}
}
