/*
 * Contract for plugins, hidden from COM, with a name, a settable parameter, and Initialize,
 * Execute and Dispose calls.
 */
using System.Runtime.InteropServices;

namespace Galrotro.Base.Contracts
{
    // interface for 3rd party plugins
    [ComVisible(false)]
    public interface IL0Plugin
    {
        string Name { get; }
        string Parameter { get; set; }
        void Initialize();
        object Execute(object param);
        /// <summary>
        /// Dispose is declared as a plain method and the interface does not extend IDisposable, so
        /// a using block cannot hold a plugin.
        /// </summary>
        void Dispose();
    }
}
