namespace Galrotro.Gui.Interfaces.Model
{
  /// <summary>
  /// Lets an option ask for the profile to be saved or the app to be restarted.
  /// </summary>
  public interface IOptionModel
  {
    /// <summary>
    /// the option in question need updating of the profile. save.
    /// </summary>
    void SaveProfile();
    
    /// <summary>
    /// the option in question needs a new instantiation of the app.
    /// </summary>
    void Restart();
  }
}
