/*
 * Holds the common-objects revision number as a compile-time string constant.
 */
using System;

namespace Galrotro.Jalnetia.Versions
{
	internal class CommonObjectsRevisionVersion
	{
		internal const String Version = "52774";
	}
}
