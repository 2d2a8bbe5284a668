/*
 * Event data carrying the switching behaviour mode now in effect; the mode is fixed at
 * construction and included in the ToString text.
 */
namespace Galrotro.BusinessLogic
{
	using System;

    using Galrotro.Data;

    internal class SwitchingModeChangedEventArgs : EventArgs
	{
		private SwitchingBehaviourMode currentMode;

		public SwitchingModeChangedEventArgs(SwitchingBehaviourMode currentMode)
		{
			this.currentMode = currentMode;
		}

		public SwitchingBehaviourMode SwitchingMode
		{
			get { return currentMode; }
		}

		public override string ToString()
		{
			return "SwitchingModeChangedEventArgs: SwitchingMode=" + SwitchingMode;
		}
	}
}
