namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// The content is either plain text or an address opened in the browser.
    /// </summary>
    public interface IMessagingObject
    {
        //    1) plain text messages (Settings->Account->Messages). The 
        //message should be

        //displayed on the peak window. The user should have to use 
        // the scroll functions if the length of the text exceeds the
        //length of the window.

        //    2) http redirect : the message string is interpreted by GUI
        // as an URL and will be opened within the default browser
        // when the user clicks the "OK" button on the peak window or the 
        // notification icon balloon.

        /// <summary>
        /// Gets the message object content.
        /// </summary>
        string Content { get; set; }

        /// <summary>
        /// Determines whether the content is an uri or not.
        /// </summary>
        bool IsUri { get; }

        /// <summary>
        /// False when there is no content to show.
        /// </summary>
        bool HasContent { get; }

        string Uri { get; set; }
    }
}
