/*
 * Three suspend modes; StepDown is 0, so an unset value is StepDown.
 */
namespace Galrotro.Data
{
  [System.Serializable]
  [System.Runtime.InteropServices.ComVisible(false)]
  public enum AbcSuspendMethod { StepDown, Manual, SpecialManual }
} // ..namespace
