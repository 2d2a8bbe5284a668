using System;
using System.Text.RegularExpressions;

namespace Galrotro.Jalnetia.Versions
{
	internal class SolutionInfo
	{
		internal const String Company = "Galrotro";
		internal const String Product = "Galrotro Mobile Broadband";
		internal const String Copyright = "Copyright © 2005-2016 Galrotro Group. All rights reserved.";
		internal const String MajorAndMinorAndBuildVersion = "2.0.5";
	}
}
