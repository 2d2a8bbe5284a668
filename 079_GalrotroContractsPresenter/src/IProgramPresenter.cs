namespace Galrotro.Contracts.Presenter
{
    /// <summary>
    /// Both members take no arguments and return nothing.
    /// </summary>
    public interface IProgramPresenter
    {
        void CreateNewProgram();
        void DeleteProgram();
    }
}
