/*
 * Describes one bearer entry by type, priority and enabled flag, and formats it as a single padded
 * line for logs.
 */
using System.Text;

using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.ServiceManager
{
    internal struct AbcBearerSetting
    {
        public AbcBearerType type;
        public int priority;
        public bool isEnabled;
        
        public AbcBearerSetting(AbcBearerType type, bool isEnabled)
        {
            this.type = type;
            this.isEnabled = isEnabled;
            // A new setting has priority -1 until a caller assigns one.
            this.priority = -1;
        }

        public override string ToString()
        {
            StringBuilder result = new StringBuilder(240);

            result.Append("AbcBearerSetting =>");
            // The type is left-aligned in 13 characters and isEnabled in 5, so lines for several
            // bearers line up in a log.
            result.AppendFormat(" type: {0,-13};", this.type);
            result.AppendFormat(" priority: {0}", this.priority.ToString());
            result.AppendFormat(" isEnabled: {0,-5}", this.isEnabled.ToString());

            return result.ToString();
        }
    }
}
