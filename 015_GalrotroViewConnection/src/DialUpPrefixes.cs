/*
 * Holds fixed dial-up prefix strings as constants, one of them empty; the struct has no instance
 * state.
 */
namespace Galrotro.View.Connection
{
    internal struct DialUpPrefixes
    {
        internal const string Empty = "";
        internal const string Hash70 = "#70";
        internal const string Star70 = "*70";
        internal const string Value1170 = "1170";
        internal const string Value8 = "8";
        internal const string Value9 = "9";
    }
}
