/*
 * A contextual tab group whose GroupKey keeps the key exactly as passed, unlike the underlying
 * key.
 */
namespace Galrotro.View.AdvancedView
{
using Infragistics.Win.UltraWinToolbars;

internal class ContextualRibbonTabGroup
	: ContextualTabGroup
{
	public ContextualRibbonTabGroup(string key, string displayName, bool visible)
		: base(key + key, displayName)
	{
		this.GroupKey = key;
		this.Visible = visible;
	}

	public string GroupKey { get; private set; }
}
}
