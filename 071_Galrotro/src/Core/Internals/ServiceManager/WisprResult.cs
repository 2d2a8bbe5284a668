/*
 * Empty abstract base; the protected constructor permits creation only through derived classes.
 */
namespace Galrotro.Core.Internals.ServiceManager
{
    using System.Security.Cryptography;
    using Webservices.Wispr;

    internal abstract class WisprResult
    {
        protected WisprResult()
        {
        }
    }
}
