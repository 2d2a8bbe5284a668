namespace Galrotro.Data
{
  using System;

  /// <summary>
  /// position data sources
  /// </summary>
  [Serializable]
  public enum PositionDataType { DataBase, Gps }
} // ..namespace
