/*
 * Exposes a fixed revision string as an internal compile-time constant.
 */
namespace Galrotro.Jalnetia.Versions
{
	internal class MbnHelperRevisionVersion
	{
		internal const string Version = "52549";
	}
}
