// Stand-in for Spring.NET's application context (Spring.Core), written from the callers (016's
// ObjectFactory, SpringContextHandler and ContextHandlerSubclass). It follows Spring's app.config
// convention: the section "spring/context" (ContextHandler) lists <resource uri="..."/> entries,
// config://SECTION (a section read by DefaultSectionHandler) or file://PATH (~ or a relative path
// is the program's folder); each holds <objects> with <object id|name type singleton|scope
// lazy-init init-method factory-method factory-object> holding <constructor-arg index|name> and
// <property name> (a property, or a dotted path as Decoration.Caption) with value= / ref= / a <value>,
// <ref object>, <null/>, <object>, <list>/<set> or <dictionary> of <entry key value|value-ref> child.
// Singletons are created when the context starts (unless lazy-init or <objects default-lazy-init>),
// object post-processors first, and are applied to every later object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Spring.Expressions;
using Spring.Objects;
using Spring.Objects.Factory;
using Spring.Objects.Factory.Config;

namespace Spring.Context
{
    /// <summary>
    /// Only three members here; Spring.NET's IApplicationContext also inherits its object factory,
    /// message source, event and resource loader interfaces, so any other member a caller needs is
    /// absent from this stub.
    /// </summary>
    public interface IApplicationContext
    {
        bool ContainsObject(string name);

        object GetObject(string name, Type requiredType);

        IDictionary<string, object> GetObjectsOfType(Type type);
    }
}

namespace Spring.Context.Support
{
    public static class ContextRegistry
    {
        private const string ContextSection = "spring/context";

        private static readonly object Sync = new object();

        private static IApplicationContext root;

        /// <summary> The context that the "spring/context" section of the configuration makes. </summary>
        public static IApplicationContext GetContext()
        {
            lock (Sync)
            {
                root = root ?? (IApplicationContext)ConfigurationManager.GetSection(ContextSection)
                    ?? throw new ConfigurationErrorsException("The configuration has no '" + ContextSection + "' section.");
                return root;
            }
        }

        /// <summary>
        /// Only drops the cached context and marks the section to be reread on the next GetContext;
        /// Spring.NET's Clear also disposes registered contexts that implement IDisposable, which
        /// this stub never does.
        /// </summary>
        public static void Clear()
        {
            lock (Sync)
            {
                root = null;
                ConfigurationManager.RefreshSection(ContextSection);
            }
        }
    }

    /// <summary> Returns the section's own XML, read through a config:// resource. </summary>
    public class DefaultSectionHandler : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section) => section;
    }

    /// <summary> Makes the context from a &lt;context name type caseSensitive&gt; section with its &lt;resource uri&gt; entries. </summary>
    public class ContextHandler : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            var element = (XmlElement)section;
            string type = element.GetAttribute("type");
            return InstantiateContext(
                parent as IApplicationContext,
                configContext,
                element.HasAttribute("name") ? element.GetAttribute("name") : "spring.root",
                type.Length > 0 ? XmlApplicationContext.ResolveType(type) : typeof(XmlApplicationContext),
                element.GetAttribute("caseSensitive") != "false",
                element.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "resource").Select(e => e.GetAttribute("uri")).ToArray());
        }

        protected virtual IApplicationContext InstantiateContext(IApplicationContext parentContext, object configContext, string contextName, Type contextType, bool caseSensitive, string[] resources) =>
            (IApplicationContext)Activator.CreateInstance(contextType, contextName, caseSensitive, parentContext, resources);
    }

    /// <summary> The objects the resources define, created and wired as the comment at the top of this file says. </summary>
    public class XmlApplicationContext : IApplicationContext
    {
        private readonly IApplicationContext parent;
        private readonly List<string> names = new List<string>();
        private readonly Dictionary<string, XmlElement> definitions;
        private readonly Dictionary<string, object> singletons;
        private readonly HashSet<string> creating;
        private readonly List<IObjectPostProcessor> postProcessors = new List<IObjectPostProcessor>();

        public XmlApplicationContext(string name, bool caseSensitive, IApplicationContext parentContext, params string[] configurationLocations)
        {
            Name = name;
            parent = parentContext;
            var comparer = caseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase;
            definitions = new Dictionary<string, XmlElement>(comparer);
            singletons = new Dictionary<string, object>(comparer);
            creating = new HashSet<string>(comparer);
            foreach (string uri in configurationLocations)
            {
                foreach (var element in Children(Load(uri)).Where(e => e.LocalName == "object"))
                {
                    var ids = (element.GetAttribute("id") + "," + element.GetAttribute("name"))
                        .Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    string id = ids.FirstOrDefault() ?? element.GetAttribute("type") + "#" + names.Count;
                    names.Add(id);
                    definitions[id] = element;
                    foreach (string alias in ids)
                    {
                        definitions[alias] = element;
                    }
                }
            }

            foreach (string id in names.Where(n => typeof(IObjectPostProcessor).IsAssignableFrom(TypeOf(definitions[n]) ?? typeof(object))).ToList())
            {
                postProcessors.Add((IObjectPostProcessor)GetObject(id));
            }

            foreach (string id in names)
            {
                var element = definitions[id];
                string lazy = element.GetAttribute("lazy-init");
                if (lazy.Length == 0 || lazy == "default")
                {
                    lazy = ((XmlElement)element.ParentNode).GetAttribute("default-lazy-init");
                }

                if (IsSingleton(element) && lazy != "true")
                {
                    GetObject(id);
                }
            }
        }

        public string Name { get; }

        public bool ContainsObject(string name) => definitions.ContainsKey(name) || (parent != null && parent.ContainsObject(name));

        public object GetObject(string name, Type requiredType)
        {
            object instance = GetObject(name);
            // A mismatch throws InvalidCastException here, where Spring.NET throws its
            // ObjectNotOfRequiredTypeException.
            if (requiredType != null && !requiredType.IsInstanceOfType(instance))
            {
                throw new InvalidCastException("Object '" + name + "' is a " + instance?.GetType() + ", not a " + requiredType + ".");
            }

            return instance;
        }

        public IDictionary<string, object> GetObjectsOfType(Type type)
        {
            var found = new Dictionary<string, object>();
            foreach (string id in names)
            {
                Type objectType = TypeOf(definitions[id]);
                if (objectType == null || definitions[id].HasAttribute("factory-method") || type.IsAssignableFrom(objectType))
                {
                    object instance = GetObject(id);
                    if (type.IsInstanceOfType(instance))
                    {
                        found[id] = instance;
                    }
                }
            }

            return found;
        }

        /// <summary> A type by its assembly-qualified name, or by its full name in any loaded assembly. </summary>
        public static Type ResolveType(string name) =>
            Type.GetType(name) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
            ?? Type.GetType(name, true);

        private object GetObject(string name)
        {
            lock (singletons)
            {
                if (singletons.TryGetValue(name, out object instance))
                {
                    return instance;
                }

                if (!definitions.TryGetValue(name, out XmlElement element))
                {
                    if (parent != null && parent.ContainsObject(name))
                    {
                        return parent.GetObject(name, null);
                    }

                    throw new NoSuchObjectDefinitionException(name);
                }

                string id = definitions.First(d => d.Value == element).Key;
                if (singletons.TryGetValue(id, out instance))
                {
                    return instance;
                }

                if (!creating.Add(id))
                {
                    throw new ObjectCreationException(id, "it depends on itself through its constructor arguments.");
                }

                try
                {
                    return CreateObject(id, element);
                }
                finally
                {
                    creating.Remove(id);
                }
            }
        }

        /// <summary>
        /// Attributes such as depends-on, autowire and destroy-method, which Spring.NET honours,
        /// are never read in this stub, so objects are not ordered by declared dependencies, not
        /// autowired and not destroyed.
        /// </summary>
        private object CreateObject(string name, XmlElement element)
        {
            try
            {
                Type type = TypeOf(element);
                var aware = postProcessors.OfType<IInstantiationAwareObjectPostProcessor>().ToList();
                object instance = aware.Select(p => p.PostProcessBeforeInstantiation(type, name)).FirstOrDefault(o => o != null);
                if (instance != null)
                {
                    return postProcessors.Aggregate(instance, (o, p) => p.PostProcessAfterInitialization(o, name));
                }

                instance = Instantiate(name, element, type);
                bool cached = IsSingleton(element) && element.ParentNode.LocalName == "objects";
                if (cached)
                {
                    // Early reference, so that objects referring to each other through properties can be wired.
                    singletons[name] = instance;
                }

                IPropertyValues values = new MutablePropertyValues(Children(element).Where(e => e.LocalName == "property")
                    .Select(e => new PropertyValue(e.GetAttribute("name"), ParseValue(e))));
                if (aware.All(p => p.PostProcessAfterInstantiation(instance, name)))
                {
                    var properties = instance.GetType().GetProperties();
                    values = aware.Aggregate(values, (v, p) => v == null ? null : p.PostProcessPropertyValues(v, properties, instance, name));
                    foreach (var value in values?.PropertyValues ?? new PropertyValue[0])
                    {
                        var property = ExpressionEvaluator.GetProperty(instance, value.Name) ?? throw new ObjectCreationException(name, "it has no property '" + value.Name + "'.");
                        if (!TryConvert(((Func<object>)value.Value)(), property.PropertyType, out object converted))
                        {
                            throw new ObjectCreationException(name, "the value of property '" + value.Name + "' does not fit its type " + property.PropertyType + ".");
                        }

                        ExpressionEvaluator.SetValue(instance, value.Name, converted);
                    }
                }

                instance = postProcessors.Aggregate(instance, (o, p) => p.PostProcessBeforeInitialization(o, name));
                string initMethod = element.GetAttribute("init-method");
                if (initMethod.Length > 0)
                {
                    instance.GetType().GetMethod(initMethod, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null).Invoke(instance, null);
                }

                instance = postProcessors.Aggregate(instance, (o, p) => p.PostProcessAfterInitialization(o, name));
                if (cached)
                {
                    singletons[name] = instance;
                }

                return instance;
            }
            catch (Exception e) when (!(e is ObjectCreationException))
            {
                throw new ObjectCreationException(name, e.InnerException?.Message ?? e.Message, e);
            }
        }

        /// <summary> Calls the constructor (public or not, as Spring does), or the static or factory object's method, that the constructor arguments fit. </summary>
        private object Instantiate(string name, XmlElement element, Type type)
        {
            var args = Children(element).Where(e => e.LocalName == "constructor-arg").ToList();
            var raw = args.Select(e => ParseValue(e)()).ToList();
            string factoryMethod = element.GetAttribute("factory-method");
            string factoryObjectName = element.GetAttribute("factory-object");
            object factoryObject = factoryObjectName.Length > 0 ? GetObject(factoryObjectName) : null;
            IEnumerable<MethodBase> candidates = factoryMethod.Length == 0
                ? type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                : (IEnumerable<MethodBase>)(factoryObject?.GetType() ?? type).GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)
                    .Where(m => m.Name == factoryMethod && m.IsStatic == (factoryObject == null));
            foreach (var candidate in candidates)
            {
                var parameters = candidate.GetParameters();
                var values = new object[parameters.Length];
                // A constructor-arg's type attribute, which Spring.NET uses to choose among
                // overloads, is ignored here; a candidate is matched only by argument count, name,
                // index and whether each value converts.
                var positions = args.Select(a => a.HasAttribute("name") ? Array.FindIndex(parameters, p => p.Name == a.GetAttribute("name"))
                    : a.HasAttribute("index") ? int.Parse(a.GetAttribute("index")) : -2).ToList();
                for (int i = 0, next = 0; i < positions.Count; i++)
                {
                    // Arguments without index or name take the free positions in turn.
                    while (positions[i] == -2 && positions.Contains(next))
                    {
                        next++;
                    }

                    positions[i] = positions[i] == -2 ? next++ : positions[i];
                }

                bool fits = parameters.Length == args.Count && positions.Distinct().Count() == positions.Count;
                for (int i = 0; fits && i < args.Count; i++)
                {
                    fits = positions[i] >= 0 && positions[i] < parameters.Length && TryConvert(raw[i], parameters[positions[i]].ParameterType, out values[positions[i]]);
                }

                if (fits)
                {
                    return candidate is ConstructorInfo constructor ? constructor.Invoke(values) : candidate.Invoke(factoryObject, values);
                }
            }

            throw new ObjectCreationException(name, "no constructor or factory method of " + (factoryObject?.GetType() ?? type) + " fits its " + args.Count + " constructor arguments.");
        }

        /// <summary> The value that a property, constructor-arg or entry element gives, yet to be fitted to its target type. </summary>
        private Func<object> ParseValue(XmlElement element)
        {
            if (element.HasAttribute("value"))
            {
                string text = element.GetAttribute("value");
                return () => text;
            }

            string reference = element.GetAttribute("ref") + element.GetAttribute("value-ref");
            if (reference.Length > 0)
            {
                return () => GetObject(reference);
            }

            var child = Children(element).FirstOrDefault(e => e.LocalName != "key");
            return child == null ? () => element.InnerText : ParseElement(child);
        }

        private Func<object> ParseElement(XmlElement element)
        {
            switch (element.LocalName)
            {
                case "ref":
                    string reference = element.GetAttribute("object") + element.GetAttribute("local");
                    return () => GetObject(reference);
                case "null":
                    return () => null;
                case "object":
                    return () => CreateObject(element.GetAttribute("type") + "#" + element.GetHashCode(), element);
                case "list":
                case "set":
                    var items = Children(element).Select(ParseElement).ToList();
                    string elementType = element.GetAttribute("element-type");
                    return () => new ManagedList(items.Select(i => i()), elementType.Length > 0 ? ResolveType(elementType) : typeof(object));
                case "dictionary":
                    var entries = Children(element).Select(e => new { Key = e.GetAttribute("key"), Value = ParseValue(e) }).ToList();
                    return () => new ManagedDictionary(entries.Select(e => new KeyValuePair<object, object>(e.Key, e.Value())));
                default:
                    string text = element.InnerText;
                    return () => text;
            }
        }

        /// <summary> Fits a parsed value to a type: strings through the type's converter, lists and dictionaries into typed collections. </summary>
        private static bool TryConvert(object raw, Type type, out object value)
        {
            value = raw;
            if (raw == null)
            {
                return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            }

            if (raw is ManagedList list)
            {
                var enumerable = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>) ? type
                    : type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
                Type itemType = type.IsArray ? type.GetElementType() : enumerable?.GetGenericArguments()[0] ?? list.ElementType;
                var items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
                foreach (object item in list)
                {
                    if (!TryConvert(item, itemType, out object converted))
                    {
                        return false;
                    }

                    items.Add(converted);
                }

                value = type.IsArray ? items.GetType().GetMethod("ToArray").Invoke(items, null) : items;
            }
            else if (raw is ManagedDictionary dictionary)
            {
                var types = type.IsGenericType && type.GetGenericArguments().Length == 2 ? type.GetGenericArguments() : new[] { typeof(object), typeof(object) };
                var entries = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(types));
                foreach (var entry in dictionary)
                {
                    if (!TryConvert(entry.Key, types[0], out object key) || !TryConvert(entry.Value, types[1], out object converted))
                    {
                        return false;
                    }

                    entries[key] = converted;
                }

                value = entries;
            }
            else if (raw is string text && !type.IsInstanceOfType(raw))
            {
                var converter = TypeDescriptor.GetConverter(type);
                try
                {
                    value = converter.CanConvertFrom(typeof(string)) ? converter.ConvertFromInvariantString(text) : null;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return type.IsInstanceOfType(value);
        }

        /// <summary>
        /// Type names go straight to reflection, so aliases such as int or string, which
        /// Spring.NET's type resolver accepts, fail to resolve in this stub.
        /// </summary>
        private static Type TypeOf(XmlElement element) =>
            !element.HasAttribute("type") ? null : ResolveType(element.GetAttribute("type"));

        private static bool IsSingleton(XmlElement element) => element.GetAttribute("singleton") != "false" && element.GetAttribute("scope") != "prototype";

        private static IEnumerable<XmlElement> Children(XmlNode node) => node.ChildNodes.OfType<XmlElement>();

        /// <summary> The &lt;objects&gt; element a config:// or file:// resource names. </summary>
        private static XmlElement Load(string uri)
        {
            if (uri.StartsWith("config://"))
            {
                return (XmlElement)ConfigurationManager.GetSection(uri.Substring(9))
                    ?? throw new ConfigurationErrorsException("The configuration has no '" + uri.Substring(9) + "' section.");
            }

            string path = uri.StartsWith("file://") ? uri.Substring(7) : uri;
            var document = new XmlDocument();
            document.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.StartsWith("~") ? path.Substring(1).TrimStart('/', '\\') : path));
            return document.DocumentElement;
        }

        private sealed class ManagedList : List<object>
        {
            public ManagedList(IEnumerable<object> items, Type elementType) : base(items) { ElementType = elementType; }

            public Type ElementType { get; }
        }

        private sealed class ManagedDictionary : List<KeyValuePair<object, object>>
        {
            public ManagedDictionary(IEnumerable<KeyValuePair<object, object>> entries) : base(entries) { }
        }
    }
}
