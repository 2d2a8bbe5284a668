/*
 * Delegate type that builds delay or timeout options from a preventWhenNew value;
 * IAbcSwitchingOptionsView uses it for delays.
 */
using System.Collections.Generic;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
    public delegate IEnumerable<IOption> CreateDelayOrTimeoutOptionsDelegate(int preventWhenNew);
}
