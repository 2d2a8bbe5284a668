/*
 * Flag set of optional features; All is 53, the sum 1+4+16+32.
 */
namespace Galrotro.Data
{
  [System.Serializable]
  [System.Flags]
  public enum FeatureSet { None = 0, WLAN = 1, SMS = 4, ABC = 16, DialUp = 32, All = 53 }
} // ..namespace
