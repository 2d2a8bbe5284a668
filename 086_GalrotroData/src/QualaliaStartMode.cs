namespace Galrotro.Data
{
  using System;
  using System.ComponentModel;

  /// <summary>
  /// Values are distinct bits starting at 1, so no member stands for 0.
  /// </summary>
  [Serializable]
  public enum QualaliaStartMode
  {
    InBackground = 0x0001,

    /// <summary>
    /// parameter for peer syste. not used in qualalia
    /// </summary>
    [Browsable(false)]
    InBackgroundRestart = 0x0002,
    ShowGUI = 0x0004,
    DoNotStart = 0x0008
  } // ..enum
} // ..namespace
