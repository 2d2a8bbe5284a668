namespace Galrotro.Gui.View.Shortcut
{
	using Galrotro.Gui.Interfaces.View;
	using Galrotro.View.Shared;

	/// <summary>
	/// Ribbon tab for groups and tools.
	/// </summary>
	internal sealed class ShortcutsRibbonTab : Tab
	{
		private const string MyKey = "ShortcutsRibbonTab";
		/// <summary>
		/// Key tip letter for reaching this tab from the keyboard.
		/// </summary>
		private const string MyKeyTip = "C";

		/// <summary>
		/// Initializes a new instance of the <see cref="ShortcutsRibbonTab"/> class.
		/// </summary>
		public ShortcutsRibbonTab(IToolbar toolbar)
			: base(MyKey, toolbar)
		{
			// Help lookup and caption share one resource string, so renaming the tab also changes
			// its help context.
			this.HelpContextName = Resources.Strings.StrProgramTabName;
			this.Caption = Resources.Strings.StrProgramTabName;
			this.KeyTip = MyKeyTip;
			// The group is built before AddGroups so the list passed in holds a constructed
			// instance.
			ShortcutsGroup = new ShortcutsGroup(toolbar);
			this.AddGroups(new System.Collections.Generic.List<Gui.Interfaces.Common.IGroup>
			               	{
			               		ShortcutsGroup
			               	});
		}

		/// <summary>
		/// Gets the main group.
		/// </summary>
		public ShortcutsGroup ShortcutsGroup { get; private set; }
	}
}
