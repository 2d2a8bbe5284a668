using System;

namespace Galrotro.Data
{
	/// <summary>
	/// Optimization Mode
	/// </summary>
	[Serializable]
	public enum OptimizationMode
	{
		/// <summary>
		/// None is zero, so an unset field defaults to it.
		/// </summary>
		None,
		ByteMobile,
		/// <summary>
		/// Hidden from property grids, yet still valid in code.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		FlashNettGain,
	}

}
