/*
 * Exposes a read-only string naming the help context of an implementer.
 */
namespace Galrotro.Gui.Interfaces.View
{
  public interface IHelpContextProvider
  {
    string HelpContext { get; }
  }
}
