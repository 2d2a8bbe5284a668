#pragma warning disable 1591

namespace Galrotro.Base.Factory
{
	public struct BaseConfiguration
	{
		public bool IsWlanApiActive { get; set; }
	}
}

#pragma warning restore 1591
