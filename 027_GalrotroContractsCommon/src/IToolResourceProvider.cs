/*
 * Read-only source of an image and a caption for a tool.
 */
using System.Drawing;

namespace Galrotro.Contracts.Common
{
    public interface IToolResourceProvider
    {
        Image Image { get; }
        string Caption { get; }
    }
}
