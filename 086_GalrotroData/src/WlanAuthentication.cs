/*
 * WlanProfile.ReadAuthentication accepts only these two values and throws on any other.
 */
namespace Galrotro.Data
{
  [System.Serializable]
  [System.Runtime.InteropServices.ComVisible(false)]
  public enum WlanAuthentication { None, WISPr }
} // ..namespace
