namespace RalnoRen
{
    /// <summary>
    /// Callbacks the application core makes on its main window.
    /// </summary>
    internal interface IUserInterface
    {
        /// <summary>
        /// Bing Maps has been successfully loaded and initiated.
        /// </summary>
        void MapLoaded();

        /// <summary>
        /// Displays a dialog stating that Bing Maps is not available.
        /// </summary>
        void DisplayNoInternetConnectivityDialog();

        /// <summary>
        /// Exits the application.
        /// </summary>
        void ExitApplication();
    }
}
