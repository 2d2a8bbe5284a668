/*
 * Immutable country record with a string id, code and name, fixed by the constructor and read
 * through IL1RasCountry.
 */
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Internals.RasDeviceAccess
{
    internal class RasCountry : IL1RasCountry
    {
        #region Implementation of IL1RasCountry

        public string Id { get; private set; }
        public string Code { get; private set; }
        public string Name { get; private set; }

        #endregion

        #region ToString override

        public override string ToString()
        {
            // Produces, for example, "Name: X|Code: 49|Id: 7"; a null field concatenates as an
            // empty string.
            return "Name: " + Name + "|Code: " + Code + "|Id: " + Id;
        }

        #endregion

        public RasCountry(string id, string code, string name)
        {
            Id = id;
            Code = code;
            Name = name;
        }
    }
}
