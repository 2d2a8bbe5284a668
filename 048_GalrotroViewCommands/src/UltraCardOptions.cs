using System;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// UltraCard options, carried as an option's Value to UltraCardOptionCommand.
    /// </summary>
    [Flags]
    public enum UltraCardOptions
    {
        ShowNotification = 1
    }
}
