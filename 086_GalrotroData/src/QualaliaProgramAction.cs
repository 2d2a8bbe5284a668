namespace Galrotro.Data
{
  using System;

  /// <summary>
  /// Each action is its own bit, so actions can be tested with bit masks.
  /// </summary>
  [Serializable]
  public enum QualaliaProgramAction
  {
    /// <summary>
    /// no action at all
    /// </summary>
    None = 0x0000,
    Add = 0x0001,
    Remove = 0x0002,
    MoveUp = 0x0004,
    MoveDown = 0x0008
  } // ..enum
} // ..namespace
