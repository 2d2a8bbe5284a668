// Stand-in for Spring.NET's object contracts (Spring.Core), written from the callers: 016's
// TracingObjectPostProcessor and the stand-in XmlApplicationContext that applies it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Spring.Objects
{
    /// <summary> The property values of an object definition. </summary>
    public interface IPropertyValues
    {
        PropertyValue[] PropertyValues { get; }
    }

    /// <summary> One property value; Value is still unresolved (resolved against the property's type when set). </summary>
    public class PropertyValue
    {
        public PropertyValue(string name, object value) { Name = name; Value = value; }

        public string Name { get; }

        public object Value { get; }
    }

    public class MutablePropertyValues : IPropertyValues
    {
        public MutablePropertyValues(IEnumerable<PropertyValue> values) { PropertyValues = new List<PropertyValue>(values).ToArray(); }

        public PropertyValue[] PropertyValues { get; }
    }
}

namespace Spring.Objects.Factory
{
    public class ObjectCreationException : Exception
    {
        public ObjectCreationException(string objectName, string message, Exception inner = null)
            : base("Error creating object with name '" + objectName + "': " + message, inner) { }
    }

    public class NoSuchObjectDefinitionException : Exception
    {
        public NoSuchObjectDefinitionException(string name) : base("No object named '" + name + "' is defined.") { }
    }
}

namespace Spring.Objects.Factory.Config
{
    /// <summary> Sees every object the context creates, before and after its initialization. </summary>
    public interface IObjectPostProcessor
    {
        object PostProcessBeforeInitialization(object instance, string name);

        object PostProcessAfterInitialization(object instance, string name);
    }

    /// <summary> Also sees the instantiation and the property values of every object. </summary>
    public interface IInstantiationAwareObjectPostProcessor : IObjectPostProcessor
    {
        /// <summary> A non-null result stands for the object, which then is not created. </summary>
        object PostProcessBeforeInstantiation(Type objectType, string objectName);

        /// <summary> False skips the setting of properties. </summary>
        bool PostProcessAfterInstantiation(object objectInstance, string objectName);

        /// <summary> The property values to set; null skips them. </summary>
        IPropertyValues PostProcessPropertyValues(IPropertyValues pvs, PropertyInfo[] pis, object objectInstance, string objectName);
    }
}

namespace Spring.Util
{
    public static class StringUtils
    {
        public static bool HasText(string target) => target != null && target.Trim().Length > 0;
    }
}

namespace Spring.Expressions
{
    public static class ExpressionEvaluator
    {
        /// <summary> Sets the property the expression (a property name, or a dotted path as Decoration.Caption) names on root. </summary>
        public static void SetValue(object root, string expression, object value) =>
            GetProperty(root, expression).SetValue(Owner(root, expression), value, null);

        /// <summary> The property the expression's last name stands for, on the object the path before it reaches. </summary>
        public static System.Reflection.PropertyInfo GetProperty(object root, string expression) =>
            Owner(root, expression)?.GetType().GetProperty(expression.Substring(expression.LastIndexOf('.') + 1));

        private static object Owner(object root, string expression)
        {
            string[] names = expression.Split('.');
            for (int i = 0; root != null && i < names.Length - 1; i++)
            {
                root = root.GetType().GetProperty(names[i])?.GetValue(root, null);
            }

            return root;
        }
    }
}
