/*
 * Three module display states; Inherit is 0, so it is the default.
 */
namespace Galrotro.Data
{
  [System.Serializable]
  [System.Runtime.InteropServices.ComVisible(false)]
  public enum ModuleVisibility
  {
    Inherit,
    WhenConnected,
    Prohibited
  }
} // ..namespace
