/*
 * Looks up the RequiredAttribute applied to an assembly, including inherited ones. When none is
 * applied it falls back to an instance whose flags are all false.
 */
using System.Reflection;

namespace Galrotro.Platform
{
    /// <summary>
    /// Attributes
    /// </summary>
    public static class Attributes
    {
        /// <summary>
        /// GetAttribute
        /// </summary>
        /// <param name="asm">Assembly.</param>
        /// <returns>Required attributes.</returns>
        public static RequiredAttribute GetAttribute(Assembly asm)
        {
            object[] attrs = asm.GetCustomAttributes(typeof(RequiredAttribute), true);
            if (attrs.Length > 0)
            {
                // With several matches, only the first one returned by reflection is used.
                return (RequiredAttribute)attrs[0];
            }
            else
            {
                RequiredAttribute ra = new RequiredAttribute(false,
                    false, false, false);
                // The three properties are cleared explicitly in addition to the constructor
                // arguments.
                ra.Byepass = false;
                ra.ShowMessage = false;
                ra.NetworkAvailable = false;
                return ra;
            }
        }
    }
}
