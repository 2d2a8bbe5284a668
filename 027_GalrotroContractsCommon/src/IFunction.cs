using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Galrotro.Contracts.Common
{
    /// <summary>
    /// A selectable function identified by Key. It has enabled and visible state, a key tip, a help
    /// context name and the IGroup items it holds. VisibleChanged reports changes to visibility.
    /// </summary>
    public interface IFunction
    {
        event EventHandler VisibleChanged;

        string Key { get; }

        bool IsEnabled { get; set; }

        bool Visible { get; set; }

        string KeyTip { get; set; }

        IEnumerable<IGroup> FunctionGroups { get; }

        string HelpContextName { get; }

        void Select();
    }
}
