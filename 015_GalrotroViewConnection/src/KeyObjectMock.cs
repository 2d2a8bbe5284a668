/*
 * Holds a fixed key string behind IKeyObject; it is set once in the constructor and read-only
 * afterwards.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.View.Connection
{
    class KeyObjectMock : IKeyObject
    {
        public string Key { get; private set; }

        internal KeyObjectMock(string key)
        {
            this.Key = key;
        }
    }
}
