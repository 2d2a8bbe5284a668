/*
 * Exposes the shared TickProvider count through IJalnetiaTickProvider, unchanged and uncached.
 */
using Galrotro.Base.Contracts;
using Galrotro.Jalnetia.Contracts;




namespace Galrotro.DeviceAccess.Jalnetia
{


    internal class JalnetiaTickProvider : IJalnetiaTickProvider
    {


        public long GetTickCount()
        {

            return TickProvider.GetTickCount();

        }


    }
}
