/*
 * Describes an item with a program name, display name, tooltip and image that can be executed, and
 * can supply an image for a requested size.
 */
using System.Drawing;

namespace Galrotro.Contracts.Model
{
    public interface IPrepayButton
    {
        #region Properties
        string ProgramName { get; }
        string Name { get; }
        string Tooltip { get; }
        Image Image { get; }
        #endregion
        #region Methods
        void Execute();
        Image GetImage(int size);
        #endregion
    }
}
