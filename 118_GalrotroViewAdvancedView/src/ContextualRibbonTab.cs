/*
 * A ribbon tab whose TabKey keeps the key exactly as passed, unlike the underlying ribbon key.
 */
namespace Galrotro.View.AdvancedView
{
using Infragistics.Win.UltraWinToolbars;

internal class ContextualRibbonTab
	: RibbonTab
{
	public ContextualRibbonTab(string key, string displayName, bool visible)
		: base(key + key + displayName, displayName)
	{
		this.TabKey = key;
		this.Visible = visible;
	}

	public string TabKey { get; private set; }
}
}
