/*
 * Adapts an enable-tool provider to tools with a checked state. Construction throws
 * ArgumentException unless the tool is an IStateTool, and setting a null item resets the check.
 */
using System;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
	public class StateToolProvider<TItem> : EnableToolProvider<TItem>
	{
		// Constructors
		public StateToolProvider(ITool tool)
			: base(tool)
		{
			StateTool = Tool as IStateTool;
			if (StateTool == null)
			{
				throw new ArgumentException("Tool must implement IStateTool", "tool");
			}
		}

		// Properties
		public IStateTool StateTool { get; private set; }

		// Methods
		public override void SetItem(TItem item)
		{
			base.SetItem(item);

			if (item == null)
			{
				StateTool.ResetChecked();
			}
		}
	}
}
