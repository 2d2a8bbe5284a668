/*
 * Three-state choice; No is 0, so an unset value reads as No.
 */
namespace Galrotro.Data
{
  [System.Serializable]
  [System.Runtime.InteropServices.ComVisible(false)]
  public enum NoYesLocked
  {
    No,
    Yes,
    Locked
  } // ..enum
} // ..namespace
