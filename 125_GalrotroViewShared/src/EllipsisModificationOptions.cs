namespace Galrotro.View.Shared
{
    public enum EllipsisModificationOptions
    {
        /// <summary>
        /// Ways a string may be shortened with an ellipsis to fit its space.
        /// </summary>
        None = 0,       // do not touch the string
        WidthOnly = 1,  // limit lines to preserve width taking word pattern into account
        FillHeight = 2, // limit lines to fill height, line breaks are not modified
        LimitLines = 3,  // restricts the number of lines of the string

        // Names the GUI views use
        EllipsisAtEnd = WidthOnly,
        EllipsisBetweenWords = FillHeight,
    }
}
