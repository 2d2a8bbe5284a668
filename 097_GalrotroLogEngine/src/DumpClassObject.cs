/*
 * Builds plain-text dumps of field values through reflection, one "name : value" line per field.
 * DisplayObject covers an object's instance and static fields, and DisplayClass covers a type's
 * static fields only. Both methods catch any exception and append its message after whatever lines
 * were already collected, so partial output is kept rather than lost.
 */
using System;
using System.Reflection;
using System.Text;

namespace Galrotro.LogEngine
{
    /// <summary>
    /// DumpClassObject.
    /// </summary>
    public static class DumpClassObject
    {
        /// <summary>
        /// Displays the object.
        /// </summary>
        /// <param name="obj">
        /// The object.
        /// </param>
        /// <returns><see langword="string"/></returns>
        public static string DisplayObject(object obj)
        {
            StringBuilder sbFieldInfo = new StringBuilder(200);

            try
            {
                // A null obj throws here, so the result is only the error text.
                Type t = obj.GetType();
                // Private fields of base classes and inherited static fields aren't returned by
                // this flag set. Inherited public and protected instance fields are included.
                FieldInfo[] fields =
                    t.GetFields(
                        BindingFlags.Instance | BindingFlags.Static |
                        BindingFlags.Public | BindingFlags.NonPublic);
                for (int i = 0; i < fields.Length; i++)
                {
                    // A null field value formats as nothing, giving a line like "name : ".
                    sbFieldInfo.AppendFormat(
                      "{0} : {1}\n",
                      fields[i].Name,
                      fields[i].GetValue(obj));
                }
            }
            catch (Exception ex)
            {
                // The message follows "Error" on the same line and ends with a newline.
                // DisplayClass instead puts "Error" on its own line.
                sbFieldInfo.Append("Error").AppendLine(ex.Message);
            }

            return sbFieldInfo.ToString();
        }

        /// <summary>
        /// Displays the class.
        /// </summary>
        /// <param name="classType">
        /// Type of the class.
        /// </param>
        /// <returns><see langword="string"/></returns>
        public static string DisplayClass(Type classType)
        {
            StringBuilder sbFieldInfo = new StringBuilder(200);

            try
            {
                // Only static fields are requested, which is why GetValue(null) below needs no
                // instance.
                FieldInfo[] fields =
                    classType.GetFields(
                        BindingFlags.Static | BindingFlags.Public |
                        BindingFlags.NonPublic);
                for (int i = 0; i < fields.Length; i++)
                {
                    sbFieldInfo.AppendFormat(
                      "{0} : {1}\n",
                      fields[i].Name,
                      fields[i].GetValue(null));
                }
            }
            catch (Exception ex)
            {
                sbFieldInfo.AppendLine("Error").Append(ex.Message);
            }

            return sbFieldInfo.ToString();
        }
    }
}
