using System;
using System.Collections.Generic;

namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// A ribbon function (tab) holding groups of tools.
    /// </summary>
    public interface IFunction
    {
        event Action VisibleChanged;
        string Key { get; }
        bool IsEnabled { get; set; }

        /// <summary>
        /// Display the KeyTip for this Function instead of the default
        /// </summary>
        string KeyTip { get; set; }

        bool Visible { get; set; }
        IEnumerable<IGroup> FunctionGroups { get; }

        /// <summary>
        /// Return the help context for this tool.
        /// </summary>
        string HelpContextName { get; }

        /// <summary>
        /// Makes this function the active one.
        /// </summary>
        void Select();
    }
}
