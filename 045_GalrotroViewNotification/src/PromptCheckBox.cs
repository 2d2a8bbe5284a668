/*
 * Holds a check box's label, its checked state and an optional callback that takes a bool.
 */
namespace Galrotro.View.Notification
{
	using System;

	public struct PromptCheckBox
	{
		public bool Checked { get; set; }
		public string Text { get; set; }
		public Action<bool> CheckedChangedHandler { get; set; }

		/// <summary>
		/// this() zero-fills the members, so CheckedChangedHandler stays null here.
		/// </summary>
		public PromptCheckBox(string text, bool @checked)
			: this()
		{
			Checked = @checked;
			Text = text;
		}

		public PromptCheckBox(string text, bool @checked, Action<bool> checkedChangedHandler)
			: this()
		{
			Checked = @checked;
			Text = text;
			CheckedChangedHandler = checkedChangedHandler;
		}
	}
}
