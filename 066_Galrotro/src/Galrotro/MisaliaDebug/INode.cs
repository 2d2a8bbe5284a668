/*
 * Holds a regular expression and a flag marking a time interval.
 */
using System.Windows.Forms;

namespace Galrotro.MisaliaDebug
{
    public interface INode
    {
        bool IsTimeInterval { get; set; }

        string RegularExpression { get; set; }
    }
}
