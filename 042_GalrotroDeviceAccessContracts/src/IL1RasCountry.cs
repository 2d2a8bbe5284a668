/*
 * A dial-up country record with id, code and name, all held as strings.
 */
using System;

namespace Galrotro.DeviceAccess.Contracts
{
    public interface IL1RasCountry
    {
        String Id { get; }
        String Code { get; }
        String Name { get; }
    }
}
