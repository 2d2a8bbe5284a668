namespace Galrotro.Common
{
    /// <summary>
    /// Text checks of the API: whether a text needs more than the 7-bit ASCII range (a Unicode SMS or contact name).
    /// </summary>
    internal static class EncodingHandler
    {
        /// <summary>
        /// True when every character of <paramref name="text"/> is an ASCII character (below 128).
        /// </summary>
        public static bool IsAscii(string text)
        {
            foreach (char c in text)
            {
                if (c > 127)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
