/*
 * Declares an internal class with no members, fields or behavior.
 */
using Galrotro.LogEngine;
using Galrotro.Data;

namespace Galrotro.Core.Internals.MobileCore
{
    class ProfileCore
    {
    }
}
