using System;
using System.Reflection;

namespace Galrotro.Common
{
    /// <summary>
    /// Creates a new object of type T and fills it from any source object by matching public
    /// property names.
    /// </summary>
    public class ToObject
    {
        /// <summary>
        /// Returns default(T) when T has no public parameterless constructor. Only source
        /// properties that are writable and whose name exists on T are copied. Values are assigned
        /// by reference, so reference-type properties end up shared between source and copy.
        /// </summary>
        public static T Copy<T>(object source)
        {
             var dest = typeof(T).GetConstructor(new Type[] { });
            if (dest != null)
            {
                var returnValue=(T)dest.Invoke(new object[] { });

                PropertyInfo[] sourceProperties = source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);                

                
                foreach (var prop in sourceProperties )
                {
                    // The source property must be readable and the destination property writable;
                    // properties that fail either check are skipped.
                    if(prop.CanWrite && prop.CanRead)
                    {
                        var destProp=returnValue.GetType().GetProperty(prop.Name);
                        if(destProp != null && destProp.CanWrite)
                        {
                            var value = prop.GetValue(source, null);                            
                            // Throws when the property types differ and the value cannot be
                            // assigned, for example int on the source and string on the
                            // destination.
                            destProp.SetValue(returnValue, value, null);
                        }
                    }
                }

                return returnValue;
            }            
            return default(T);

        }     
    }

    /// This helper class takes an Enum as type and converts it to a Generic List usefull for databinding
    
    [Serializable]
    public class EnumHelper
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
        public int Key { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public string Value { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Creates the data source from enum.
        /// </summary>
        /// <param name="t">The t.</param>
        /// <returns></returns>
        public static System.Collections.Generic.IEnumerable<ValueListItem> CreateDataSourceFromEnum(Type t)
        {
            System.Collections.Generic.List<ValueListItem> list = new System.Collections.Generic.List<ValueListItem>();

            Array allvalues = Enum.GetValues(t);
            foreach (object o in allvalues)
            {
                // The (int) unbox throws InvalidCastException when the enum's underlying type is
                // not int, such as a byte or long enum.
                ValueListItem a = new ValueListItem() { Key = (int)o, Value = o.ToString() };
                list.Add(a);
            }
            return list;
        }

        /// <summary>
        /// Datas the source from enum.
        /// </summary>
        /// <param name="t">The t.</param>
        /// <returns></returns>
        public static System.Collections.Generic.IEnumerable<EnumHelper> DataSourceFromEnum(Type t)
        {
            System.Collections.Generic.List<EnumHelper> Items = new System.Collections.Generic.List<EnumHelper>();
            // Throws ArgumentException when t is not an enum type. Enum members that share a value
            // appear more than once.
            Array values = Enum.GetValues(t);
            foreach (object o in values)
            {
                EnumHelper a = new EnumHelper() { Key = (int)o, Value = o.ToString() };
                Items.Add(a);
            }
            return Items;
        }

        #endregion Public Methods
    }

    [Serializable]
    public class ValueListItem
    {
        public int Key { get; set; }
        public string Value { get; set; }
    }
}
