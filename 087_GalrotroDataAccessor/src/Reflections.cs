using System;
using System.ComponentModel;
using System.Reflection;
using Galrotro.LogEngine;

namespace Galrotro.DataAccessor
{
    /// <summary><para type="description">
    /// Reads, writes and calls members of the settings by a query: the root (OPCO for the
    /// operator settings, MobileConnectProfile for the user profile) and the members below it,
    /// separated by '/', for example "OPCO/Features".
    /// </para></summary>
    public static class Reflections
    {
        private const BindingFlags InstanceMembers = BindingFlags.Public | BindingFlags.Instance;

        /// <summary><para type="description">
        /// Reads the member key of the object the query selects.
        /// </para></summary>
        /// <param name="tracer">The tracer of the caller.</param>
        /// <param name="query">The query of the object.</param>
        /// <param name="key">The name of the member.</param>
        /// <param name="o">The object the query selects.</param>
        /// <returns>The value of the member; null if the object or the member is not found.</returns>
        public static object GetData(Tracer tracer, string query, string key, out object o)
        {
            o = Select(query);
            if (o == null)
            {
                tracer.WriteTraceLine("??? Query " + query + " not found");
                return null;
            }
            MemberInfo member = FindMember(o.GetType(), key);
            if (member == null)
            {
                tracer.WriteTraceLine("??? Key " + query + ":" + key + " not found");
                return null;
            }
            return (member is PropertyInfo) ? ((PropertyInfo)member).GetValue(o, null) : ((FieldInfo)member).GetValue(o);
        }

        /// <summary><para type="description">
        /// Reads the member key of the object the query selects.
        /// </para></summary>
        public static object GetData(Tracer tracer, string query, string key)
        {
            object o;
            return GetData(tracer, query, key, out o);
        }

        /// <summary><para type="description">
        /// Writes the member key of the object, converting the text to the member's type.
        /// </para></summary>
        /// <param name="tracer">The tracer of the caller.</param>
        /// <param name="o">The object that holds the member.</param>
        /// <param name="key">The name of the member.</param>
        /// <param name="old">The value the member has now.</param>
        /// <param name="newValue">The new value as text.</param>
        /// <returns>True if the value was written.</returns>
        public static bool SetData(Tracer tracer, object o, string key, object old, string newValue)
        {
            if (o == null)
                throw new ArgumentNullException("o");
            MemberInfo member = FindMember(o.GetType(), key);
            if (member == null)
                return false;
            Type type = (member is PropertyInfo) ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType;
            object value = type.IsEnum ? Enum.Parse(type, newValue, true) : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(newValue);
            if (member is PropertyInfo)
                ((PropertyInfo)member).SetValue(o, value, null);
            else
                ((FieldInfo)member).SetValue(o, value);
            tracer.WriteTraceLine("SET " + o.GetType().Name + ":" + key + " " + old + "->" + value);
            return true;
        }

        /// <summary><para type="description">
        /// Calls the method without parameters on the object the query selects; with an empty
        /// query the method is a static one, named with its full type name ("Namespace.Type.Method").
        /// </para></summary>
        /// <returns>The value the method returns.</returns>
        public static object CallMethod(Tracer tracer, string query, string method)
        {
            if (string.IsNullOrEmpty(method))
                throw new ArgumentNullException("method");
            if (string.IsNullOrEmpty(query))
            {
                int dot = method.LastIndexOf('.');
                string typeName = (dot > 0) ? method.Substring(0, dot) : string.Empty;
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type type = assembly.GetType(typeName, false);
                    if (type != null)
                    {
                        tracer.WriteTraceLine("Call " + method);
                        return type.InvokeMember(method.Substring(dot + 1), BindingFlags.Public | BindingFlags.Static | BindingFlags.InvokeMethod, null, null, null);
                    }
                }
                throw new ArgumentOutOfRangeException("method", method);
            }
            object o = Select(query);
            if (o == null)
                throw new ArgumentOutOfRangeException("query", query);
            tracer.WriteTraceLine("Call " + query + ":" + method);
            return o.GetType().InvokeMember(method, InstanceMembers | BindingFlags.InvokeMethod, null, o, null);
        }

        /// <summary>
        /// Walks the query from its root; null if a member on the way is missing or null.
        /// </summary>
        private static object Select(string query)
        {
            if (string.IsNullOrEmpty(query))
                throw new ArgumentNullException("query");
            string[] names = query.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            object o;
            switch (names[0])
            {
                case "OPCO":
                    o = OpcoSettings.Profile;
                    break;
                case "MobileConnectProfile":
                    o = MisaliaSettings.Profile;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("query", query);
            }
            for (int i = 1; i < names.Length && o != null; i++)
            {
                MemberInfo member = FindMember(o.GetType(), names[i]);
                if (member == null)
                    return null;
                o = (member is PropertyInfo) ? ((PropertyInfo)member).GetValue(o, null) : ((FieldInfo)member).GetValue(o);
            }
            return o;
        }

        /// <summary>
        /// The public property of the name (without index parameters), else the public field.
        /// </summary>
        private static MemberInfo FindMember(Type type, string name)
        {
            PropertyInfo property = type.GetProperty(name, InstanceMembers, null, null, Type.EmptyTypes, null);
            if (property != null)
                return property;
            return type.GetField(name, InstanceMembers);
        }
    }
}
