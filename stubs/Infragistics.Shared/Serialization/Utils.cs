// Stand-in for Infragistics' Infragistics.Shared.Serialization.Utils, written from the callers: reads one
// property back from a serialization entry.
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Infragistics.Shared.Serialization
{
    public static class Utils
    {
        /// <summary>
        /// The entry's value as the given type; a value of another type is converted, and one that cannot be
        /// read gives the default passed in.
        /// </summary>
        public static object DeserializeProperty(SerializationEntry entry, Type propertyType, object defaultValue)
        {
            object value = entry.Value;
            if (value == null || propertyType.IsInstanceOfType(value)) return value;
            try
            {
                TypeConverter converter = TypeDescriptor.GetConverter(propertyType);
                if (converter.CanConvertFrom(value.GetType())) return converter.ConvertFrom(value);
                return Convert.ChangeType(value, propertyType);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
