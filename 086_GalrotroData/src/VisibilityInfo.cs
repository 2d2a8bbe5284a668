/*
 * Bit flags: Clear is 0 and the others are 1, 2 and 4, so they combine.
 */
namespace Galrotro.Data
{
  [System.Serializable]
  [System.Runtime.InteropServices.ComVisible(false)]
  [System.Flags]
  public enum VisibilityInfo { Clear, ShowoffAdded, ShowoffRemoved, ShowoffsPresent = 4 }
} // ..namespace
