using System;

namespace Galrotro.Contracts.Model
{
  /// <summary>
  /// Text shown in the about dialog.
  /// </summary>
  public interface IAboutModel
  {
    #region Properties

    /// <summary>
    /// Gets the name of the product.
    /// </summary>
    /// <value>The name of the product.</value>
    string ProductName { get; }

    /// <summary>
    /// Gets the title of the dialog.
    /// </summary>
    /// <value>The title of the dialog.</value>
    string Title { get; }

    string AboutText { get; }

    string Company { get; set; }


    string Copyright { get; set; }



    string Version { get; }

    #endregion
  }
}
