/*
 * Supplies the jump list tools in template order, dropping those in the exclusion list whenever a
 * quick start is detected.
 */
namespace Galrotro.View.AdvancedView
{
using System.Collections.Generic;

using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;

public class JumpListForQuickStartFilter
	: IJumpListFilter
{
	private readonly ICoreInstanceProvider coreInstanceProvider;
	private readonly IEnumerable<IJumpListTool> jumplistTemplates;
	private readonly IList<IJumpListTool> excludedForQuickStart;

	public JumpListForQuickStartFilter(ICoreInstanceProvider coreInstanceProvider,
		IEnumerable<IJumpListTool> jumplistTemplates,
		IList<IJumpListTool> excludedForQuickStart)
	{
		this.coreInstanceProvider = coreInstanceProvider;
		this.jumplistTemplates = jumplistTemplates;
		this.excludedForQuickStart = excludedForQuickStart;
	}

	public IEnumerable<IJumpListTool> JumpListTools
	{
		get
		{
			// Because this is an iterator, the lookup runs when enumeration starts and again on
			// every new enumeration, so the result follows the current quick-start state.
			IRunQuickStartSelection runQuickStartSelection = this.coreInstanceProvider.GetInstanceOf<IRunQuickStartSelection>();

			foreach (IJumpListTool jumpListTool in this.jumplistTemplates)
			{
				// Exclusion uses the list's Contains, so it matches items the way that list
				// compares them.
				if (runQuickStartSelection.IsQuickStartDetected && this.excludedForQuickStart.Contains(jumpListTool))
				{
					continue;
				}

				yield return jumpListTool;
			}
		}
	}
}
}
