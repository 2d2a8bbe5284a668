/*
 * Carries a single read-write AllowAllUp flag for a group of options.
 */
namespace Galrotro.Gui.Interfaces.View
{
  public interface IOptionSet
  {
    bool AllowAllUp { get; set; }
  }
}
