/*
 * A toolbar tool offering IOption entries with a settable selection, an IValidator and an
 * UpdateValidator event carrying an IUsage.
 */
using System;
using System.Collections.Generic;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
    public interface IComboBoxTool : ITool, IToolBase, IKeyObject
    {
        event Action<IUsage> UpdateValidator;

        IValidator Validator { get; set; }

        IEnumerable<IOption> Options { get; set; }

        bool CommandIsBeingPerformed { get; }

        void SetSelectedOption(IOption option);
    }
}
