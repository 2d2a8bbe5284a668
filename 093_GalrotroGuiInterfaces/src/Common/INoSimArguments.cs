/*
 * Exposes a read-only owner form, plus caption and message strings.
 */
using System.Windows.Forms;

namespace Galrotro.Gui.Interfaces.Common
{
    public interface INoSimArguments
    {
        Form Owner { get; }
        string Caption { get; }
        string Message { get; }
    }
}
