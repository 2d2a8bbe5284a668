/*
 * Pairs an image with a caption for IToolResourceProvider; both are set once in the constructor
 * and can only be read from outside.
 */
using System.Drawing;
using Galrotro.Contracts.Common;

namespace Galrotro.Gui.View.Prepay
{
    internal class ToolResourceProvider : IToolResourceProvider
    {
        public Image Image { get; private set; }
        public string Caption { get; private set; }

        internal ToolResourceProvider(Image image, string caption)
        {
            this.Image = image;
            this.Caption = caption;
        }
    }
}
