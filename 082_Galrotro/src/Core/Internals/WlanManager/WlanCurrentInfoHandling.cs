/*
 * Declares a class with no members of its own that implements IL2WlanCurrentInfoHandling.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.Core.Internals.WlanManager
{
    internal class WlanCurrentInfoHandling : IL2WlanCurrentInfoHandling
    {
    }
}
