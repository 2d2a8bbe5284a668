/*
 * A message for a message box: caption, icon, id and text, plus a settable Show flag.
 */
using System.Windows.Forms;
using Galrotro.Data;

namespace Galrotro.Base.Contracts
{
    public interface IQualaliaMessage
    {
        string Caption { get; }
        MessageBoxIcon Icon { get; }
        MessageID Id { get; }
        bool Show { get; set; }
        string Text { get; }
    }
}
