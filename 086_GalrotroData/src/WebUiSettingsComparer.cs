/*
 * Orders IWebUiSettings with nulls first; two non-null values compare only as equal (0), through
 * Equals, or otherwise as greater (1).
 */
using System.Collections.Generic;
using Galrotro.Base.Contracts;

namespace Galrotro.Data
{
	public class WebUiSettingsComparer : IComparer<IWebUiSettings>
	{
		public int Compare(IWebUiSettings x, IWebUiSettings y)
		{
			if (x == null && y == null) return 0;
			if (x == null) return -1;
			if (y == null) return 1;

			if (x.Equals(y)) return 0;
			return 1;
		}
	}
}
