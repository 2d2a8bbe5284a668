/*
 * WisprResult that also carries a success type, a URL and a number.
 */
namespace Galrotro.Core.Internals.ServiceManager
{
    class WisprSuccess : WisprResult
    {
        public WisprSuccess()
            : base()
        {
        }
        public WisprSuccessType type;
        public string url;
        public int number;
    }
}
