namespace Galrotro.Gui.Interfaces.Model
{
  public interface IAboutModel
  {
    string ProductName { get; }
    string Title { get; }
    string AboutText { get; }
    string Company { get; set; }
    string Copyright { get; set; }
    string Version { get; }
  }
}
