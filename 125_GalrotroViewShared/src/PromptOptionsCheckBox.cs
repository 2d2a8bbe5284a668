/*
 * A check box standing for one PromptOptions value: Value returns that value when checked and None
 * otherwise, and SetChecked checks the box when all its bits are present.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.View.Shared
{
	public sealed class PromptOptionsCheckBox : System.Windows.Forms.CheckBox
	{
		public PromptOptions SelectionValue { get; private set; }

		public PromptOptions Value
		{
			get { return Checked ? SelectionValue : PromptOptions.None; }
			set { SelectionValue = value; }
		}

		public void SetChecked(PromptOptions testValue)
		{
			Checked = ((testValue & SelectionValue) == SelectionValue);
		}
	}
}
