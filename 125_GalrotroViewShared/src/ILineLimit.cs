/*
 * Internal contract for objects exposing a settable integer line limit.
 */
namespace Galrotro.View.Shared
{
    internal interface ILineLimit
    {
        int LineLimit { get; set; }
    }
}
