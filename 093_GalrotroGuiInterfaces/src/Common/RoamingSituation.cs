namespace Galrotro.Gui.Interfaces.Common
{
  /// <summary>
  /// Home and abroad each have their own module list.
  /// </summary>
  public enum RoamingSituation
  {
    Home,
    Abroad,

    // Names the GUI views use
    Roaming = Abroad,
    AtHome = Home,
    AtForeign = Abroad,
  }
}
