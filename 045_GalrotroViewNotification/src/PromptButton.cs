/*
 * Holds a button's label, click action and default and focus flags; each longer constructor chains
 * to the shorter one.
 */
namespace Galrotro.View.Notification
{
	using Galrotro.Common;

	public struct PromptButton
	{
		public string Text { get; set; }
		public Action ClickHandler { get; set; }
		public bool IsDefaultButton { get; set; }
		public bool IsFocusedButton { get; set; }

		/// <summary>
		/// this() zero-fills every member first, so without later arguments the handler stays null
		/// and both flags false.
		/// </summary>
		public PromptButton(string text)
			: this()
		{
			Text = text;
		}

		public PromptButton(string text, Action clickHandler)
			: this(text)
		{
			ClickHandler = clickHandler;
		}

		public PromptButton(string text, Action clickHandler, bool isDefaultButton, bool isFocusedButton)
			: this(text, clickHandler)
		{
			IsDefaultButton = isDefaultButton;
			IsFocusedButton = isFocusedButton;
		}
	}
}
