/*
 * Gives access to a dial-up model.
 */
namespace Galrotro.Gui.Interfaces.Model
{
  public interface IDialUpConnector
  {
    IDialUpModel DialUpModel { get; }
  }
}
