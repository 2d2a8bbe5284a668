/*
 * Implements IL0Plugin with a fixed Name and a settable Parameter, while Initialize, Execute and
 * Dispose do no work.
 */
using Galrotro.Base.Contracts;

namespace Galrotro.Plugin.MbbGuiConfiguration
{
    public class MbbGuiConfiguration : IL0Plugin
    {
        public MbbGuiConfiguration()
        {
            Name = "MbbGuiConfiguration";
        }

        /// <summary>
        /// Only the constructor assigns this, since the setter is private.
        /// </summary>
        public string Name { get; private set; }

        public string Parameter { get; set; }

        public void Initialize()
        {
            
        }

        /// <summary>
        /// The argument is ignored and the result is null.
        /// </summary>
        public object Execute(object param)
        {
            return null;
        }

        public void Dispose()
        {

        }
    }
}
