/*
 * Holds this SDK build's revision number as a string constant.
 */
using System;
using System.Runtime.CompilerServices;

namespace Galrotro.Jalnetia.Versions
{
    internal class MbnsdkRevisionVersion
    {
        internal const string Version = "52555";
    }
}
