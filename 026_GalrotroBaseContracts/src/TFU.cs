using System;

namespace Galrotro.Data
{
    [Serializable]
    public enum TFU
    {
        /// <summary>
        /// Zero, so a default or unset value reads as Unknown.
        /// </summary>
        Unknown = 0,
        False = 1,
        True = 2,
        Hard = True,
    }
}
