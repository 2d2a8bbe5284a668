/*
 * Groups shared descriptive strings as internal compile-time constants, with the version kept as
 * three dot-separated numeric parts.
 */
namespace Galrotro.Jalnetia.Versions
{
    internal class SolutionInfo
    {
        internal const string Company = "Galrotro";
        internal const string Product = "Galrotro Mobile Broadband";
        internal const string Copyright = "Copyright © 2005-2015 Galrotro Group. All rights reserved.";
        internal const string MajorAndMinorAndBuildVersion = "3.2.0";
    }
}
