namespace Galrotro.Jalnetia.Versions
{
    internal class SolutionInfo
    {
        internal const string Company = @"Galrotro";
        internal const string Product = @"Galrotro Mobile Broadband";

        internal const string Copyright = @"Copyright © 2005-2014 Galrotro Group. All rights reserved.";

        /// <summary>
        /// Three dot-separated numbers, with no fourth revision part.
        /// </summary>
        internal const string MajorAndMinorAndBuildVersion = @"1.7.6";
    }
}
