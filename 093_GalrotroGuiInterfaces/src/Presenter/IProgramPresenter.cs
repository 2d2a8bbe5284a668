/*
 * Presenter contract with commands to create and delete a program.
 */
namespace Galrotro.Gui.Interfaces.Presenter
{
    public interface IProgramPresenter
    {
        void CreateNewProgram();

        void DeleteProgram();
    }
}
