namespace QUALALIA.InstanceProvider.Impl
{
    using System;
    using System.Collections.Generic;
    using Spring.Context;
    using Spring.Context.Support;
    using Spring.Objects.Factory;

    /// <summary>
    /// Provides access to Spring context objects.
    /// </summary>
    public static class ObjectFactory
    {
        /// <summary>
        /// The context is fetched once, when the class is first used, so a configuration error
        /// shows up as a type initialization failure on first access.
        /// </summary>
        private static readonly IApplicationContext context = ContextRegistry.GetContext();

        private static readonly object mutex = new object();

        /// <summary>
        /// Returns a Spring context object.
        /// </summary>
        ///
        /// <typeparam name="T">The type of the object.</typeparam>
        /// <param name="name">The name of the object.</param>
        ///
        /// <returns>The object.</returns>
        public static T GetObject<T>(string name) where T : class
        {
            // Lookups are serialized so that concurrent callers do not create the same object at
            // the same time.
            lock (mutex)
            {
                return context.GetObject(name, typeof(T)) as T;
            }
        }

        /// <summary>
        /// Clears the Spring context.
        /// </summary>
        /// <remarks>Use only for unit testing.</remarks>
        public static void Clear()
        {
            ContextRegistry.Clear();
        }

        /// <summary>
        /// Returns all Spring context objects of the given type.
        /// </summary>
        ///
        /// <typeparam name="T">The type of the objects.</typeparam>
        ///
        /// <returns>The objects.</returns>
        public static IEnumerable<T> GetObjects<T>()
            where T : class
        {
            // This is an iterator, so the lock is taken only when enumeration starts and is held
            // until it finishes or is disposed; a caller that stops partway without disposing
            // keeps the lock.
            lock (mutex)
            {
                var objects = context.GetObjectsOfType(typeof(T));
                foreach (var obj in objects.Values)
                {
                    // The cast cannot fail because the context was asked only for objects of type
                    // T.
                    yield return (T)obj;
                }
            }
        }

        /// <summary>
        /// Returns the first Spring context object of the given type.
        /// </summary>
        ///
        /// <typeparam name="TObjectType">The type of the object.</typeparam>
        ///
        /// <returns>The object.</returns>
        public static TObjectType GetObject<TObjectType>() where TObjectType : class
        {
            lock (mutex)
            {
                var objects = context.GetObjectsOfType(typeof(TObjectType));
                // An empty result throws rather than returning null, so callers can tell a missing
                // object apart from a found one.
                if (objects == null || objects.Count == 0)
                {
                    throw new ArgumentException(
                        "Could not find any instance.",
                        typeof(TObjectType).ToString());
                }

                // When several objects match, the one returned follows the order of the dictionary
                // the context gives back.
                foreach (var obj in objects.Values)
                {
                    // return the first one.
                    return (TObjectType)obj;
                }
            }

            return null;
        }

        /// <summary>
        /// Checks whether the Spring context contains an object with the given name.
        /// </summary>
        /// <param name="name">Name of the object</param>
        /// <returns>Whether the object is configured</returns>
        public static bool ContainsObject(string name)
        {
            // This call takes no lock, unlike the lookups above.
            return context.ContainsObject(name);        
        }
    }
}
