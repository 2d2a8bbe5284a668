/*
 * Separates a tool's Enabled and Visible switches from its key, VisibleAllowed flag and
 * decoration.
 */
namespace Galrotro.Gui.Interfaces.Common
{
  public interface ITool : IToolBase, IKeyObject
  {
    bool VisibleAllowed { get; set; }
    IToolDecoration Decoration { get; } 
  }

  public interface IToolBase
  {
    bool Enabled { get; set;}
    bool Visible { get; set; }
  }
}
