/*
 * Records a requested boolean option for a profile, keyed by name and SSID, until the next profile
 * update applies or discards it.
 */
namespace Galrotro.Core.Internals.WlanManager
{
    internal class WlanProfileWish
    {
        internal string Name
        {
            get; private set;
        }

        internal string Ssid
        {
            get; private set;
        }

        internal bool Value
        {
            get; private set;
        }

        internal WlanProfileWish(string name, string ssid, bool value)
        {
            Name = name;
            Ssid = ssid;
            Value = value;
        }

        /// <summary>
        /// Gives the bracketed form used in wish log messages.
        /// </summary>
        public override string ToString()
        {
            string rVal = string.Format("[Name={0};Ssid={1};Value={2}]", Name, Ssid, Value.ToString());
            return rVal;
        }
    }
}
