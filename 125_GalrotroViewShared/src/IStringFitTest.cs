/*
 * Internal check reporting whether a given string can fit.
 */
namespace Galrotro.View.Shared
{
    internal interface IStringFitTest
    {
        bool CanFit( string s );
    }
}
