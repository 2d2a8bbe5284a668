/*
 * Result codes; Success is 0, so an unset value reads as Success.
 */
namespace Galrotro.Data
{
  [System.Serializable]
  [System.Runtime.InteropServices.ComVisible(false)]
  public enum SwitchStatus { Success, ReinsertCard, NotImplemented, Timeout, Severe }
} // ..namespace
