/*
 * Read-only bundle of a PUK, a PIN and a PIN2 flag, set once through one of two constructors.
 */
namespace Galrotro.BusinessLogic
{
    internal class UnlockDeviceInfo
    {
        internal string Puk { get; private set; }
        internal string Pin { get; private set; }
        internal bool IsPin2 { get; private set; }

        internal UnlockDeviceInfo(string puk, string pin, bool isPin2)
        {
            Puk = puk;
            Pin = pin;
            IsPin2 = isPin2;
        }

        /// <summary>
        /// Leaves Puk null; only Pin and IsPin2 are set.
        /// </summary>
        internal UnlockDeviceInfo(string pin, bool isPin2)
        {
            Pin = pin;
            IsPin2 = isPin2;
        }
    }
}
