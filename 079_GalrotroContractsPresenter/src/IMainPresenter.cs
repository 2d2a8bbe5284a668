namespace Galrotro.Contracts.Presenter
{
    /// <summary>
    /// Adds the abc actions on top of the shared presenter members.
    /// </summary>
    public interface IMainPresenter : IPresenter
    {
        void TurnAbcOn();
        void ShowAbcHtmlHelp();
    }
}
