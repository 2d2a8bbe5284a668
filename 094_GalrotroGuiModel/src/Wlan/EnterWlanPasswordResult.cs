/*
 * Outcome of a password entry; Success stays false until set.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Wlan
{
    internal class EnterWlanPasswordResult : IEnterWlanPasswordResult
    {
        public bool Success { get; set; }
    }
}
