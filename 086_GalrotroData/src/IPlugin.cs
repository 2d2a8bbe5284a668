#region Defines


#endregion Defines

namespace Galrotro.Data
{
  using System.Runtime.InteropServices;

  /// <summary>
  /// A filter module is a dialer interface.
  /// </summary>
  [ComVisible(false)]
  public interface IPlugin
  {
    string Name { get; }

    /// <summary>
    /// Includes development information and help.
    /// </summary>
    string Parameter { get; set; }

    /// <summary>
    /// Initializes the filter module.
    /// </summary>
    void Initialize();

    /// <summary>
    /// Executes the Filter module. 
    /// <param name="param">- An input parameter needed by the filter, as argument.</param>
    /// <returns>true if the filter passed, otherwise false.</returns>
    /// </summary>
    object Execute(object param);

    /// <summary>
    /// Disposes the filter module.
    /// </summary>
    void Dispose();

  }
}
