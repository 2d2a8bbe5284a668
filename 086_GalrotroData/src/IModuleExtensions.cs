namespace Galrotro.Data
{
  /// <summary>
  /// Index gives the module's position in the ranking, which the MoveUp and MoveDown actions would
  /// change.
  /// </summary>
  public interface IRankModule
  {
    RankModuleType ModuleType { get; set; }
    bool Enabled { get; set; }
    int Index { get; set; }
    ModuleVisibility Visible { get; set; }
  } // ..interface

  public interface IServiceModuleExtension
  {
    /// <summary>
    /// gets flag if expanded view was applied in registry
    /// </summary>
    bool Expanded { get; set; }
  }
}
