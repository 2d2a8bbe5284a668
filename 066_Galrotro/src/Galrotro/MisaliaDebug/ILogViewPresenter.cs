namespace Galrotro.MisaliaDebug
{
    /// <summary>
    /// MVP Pattern: Layer - Presenter, which connects an ILogView to an ILogModel.
    /// </summary>
    public interface ILogViewPresenter
    {
        ///<summary>
        /// opens the managed form
        ///</summary>
        void Show();

    }
}
