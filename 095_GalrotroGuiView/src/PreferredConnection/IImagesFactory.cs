/*
 * Builds the standard image set for a given main connection; it is internal to this assembly.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.View.PreferredConnection
{
  internal interface IImagesFactory
  {
    IStandardViewImages CreateImages(IMainConnection mainConnection);
  }
}
