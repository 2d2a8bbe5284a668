namespace Galrotro.View.SecondaryWindows
{
    /// <summary>
    /// ProfileIsSaved stays false until it is set.
    /// </summary>
    internal class SaveWlanProfileResult : Galrotro.Gui.Interfaces.Common.ISaveWlanProfileResult
    {
        public bool ProfileIsSaved { get; set; }
    }
}
