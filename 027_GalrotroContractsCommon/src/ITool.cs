/*
 * A keyed tool with a decoration and a VisibleAllowed flag, beyond Enabled and Visible.
 */
namespace Galrotro.Contracts.Common
{
    public interface ITool : IToolBase, IKeyObject
    {
        IToolDecoration Decoration { get; }

        bool VisibleAllowed { get; set; }
    }
}
