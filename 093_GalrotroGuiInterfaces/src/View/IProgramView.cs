/*
 * Program view with a call for an IProgram moved in a PriorizationDirection and a call for
 * refreshing one program.
 */
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IProgramView : IView, IUserControl
  {
    void ProgramMoved(PriorizationDirection direction, IProgram program);

    void UpdateProgram(IProgram program);
  }
}
