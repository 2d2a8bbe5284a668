/*
 * Logs the start and end of each Spring object instantiation by name, and keeps the ones still in
 * progress so they can be printed. PostProcessBeforeInstantiation opens a record and logs a start
 * line. PostProcessAfterInstantiation closes the record, logs the elapsed time and drops it. A
 * shared indent deepens on every start and shrinks on every end, so nested creations appear
 * beneath their parent. The initialization hooks return instances unchanged.
 */
namespace QUALALIA.InstanceProvider.Impl
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Resources;
    using Galrotro.LogEngine;
    using Spring.Expressions;
    using Spring.Objects;
    using Spring.Objects.Factory.Config;

    public sealed class TracingObjectPostProcessor : IInstantiationAwareObjectPostProcessor
    {
       
        private class InstantiationDiag
        {
            /// <summary>
            /// The logger object used in this class
            /// </summary>
            private static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Component, "SPRING");

            /// <summary>
            /// Shared by all records; it grows by one character when a record opens and shrinks by
            /// one when it closes.
            /// </summary>
            private static string indent = string.Empty;

            private Type ObjectType { get; set; }

            private string ObjectName { get; set; }

            private DateTime InstantiationStarted { get; set; }

            /// <summary>
            /// Stays at DateTime.MinValue until IsInstantiated runs, and ToString uses that to
            /// choose between the start and end formats.
            /// </summary>
            private DateTime InstantionEnded { get; set; }

            public InstantiationDiag(Type objectType, string objectName)
            {
                ObjectType = objectType;
                ObjectName = objectName;
                InstantiationStarted = DateTime.Now;
                // The mark is appended before logging and removed in IsInstantiated only after
                // logging, so a record's start and end lines show the same depth.
                indent = indent + "|";
                logger.Log(System.Diagnostics.TraceLevel.Verbose, this);
            }

            public void IsInstantiated()
            {
                InstantionEnded = DateTime.Now;
                logger.Log(System.Diagnostics.TraceLevel.Verbose, this);
                indent = indent.Remove(indent.Length - 1);
            }

            public override string ToString()
            {
                string message;
                try
                {
                    if (InstantionEnded == System.DateTime.MinValue)
                    {
                        message = "=> " + indent + "Name=" + ObjectName + ";Start";
                    }
                    else
                    {
                        // Example: 12,345,678 ticks gives seconds 1 and remainder 2,345,678,
                        // printed as 1.2345678; D7 pads the fraction because a second holds
                        // 10,000,000 ticks.
                        long delta = InstantionEnded.Ticks - InstantiationStarted.Ticks;
                        long seconds = delta / TimeSpan.TicksPerSecond;
                        long remainder = delta - (seconds * TimeSpan.TicksPerSecond);
                        message = "<= " + indent + "Name=" + ObjectName + ";End Elapsed=" + seconds + "." + remainder.ToString("D7");
                    }
                }
                catch (Exception)
                {
                    message = "Error";
                }
                return message;
            }
        }

        /// <summary>
        /// Instantiations that have started but not yet completed, by object name.
        /// </summary>
        private static IDictionary<string, InstantiationDiag> registry;

        /// <summary>
        /// Entries print in their start form, because records are removed as they end, and the
        /// indent shown is the current shared one.
        /// </summary>
        public static void DumpIncompleteInstantiationHierarchy()
        {
            foreach (var entry in registry)
            {
                Console.WriteLine("Instantiation not completed: {0}", entry.Value);
            }
        }

        public TracingObjectPostProcessor()
        {
            // The registry is static, so constructing another processor replaces the dictionary
            // that every instance uses.
            registry = new Dictionary<string, InstantiationDiag>();
        }

        private void Register(Type objectType, string objectName)
        {
            InstantiationDiag stale;
            if (registry.TryGetValue(objectName, out stale))
            {
                // An earlier creation of this name never completed; close it out first.
                stale.IsInstantiated();
                registry.Remove(objectName);
            }
            InstantiationDiag ari = new InstantiationDiag(objectType, objectName);
            registry.Add(objectName, ari);
        }

        private void Unregister(string objectName)
        {
            InstantiationDiag ari;
            // An end with no open record, such as one whose record was already closed by a
            // repeated start, is ignored and logs nothing.
            if (!registry.TryGetValue(objectName, out ari))
            {
                return;
            }
            ari.IsInstantiated();
            registry.Remove(objectName);
        }

        public object PostProcessBeforeInstantiation(Type objectType, string objectName)
        {
            Register(objectType, objectName);
            // Returning null lets Spring create the object itself, whereas a non-null value would
            // replace normal instantiation.
            return null;
        }

        /// <summary>
        /// Implements the IInstantiationAwareObjectPostProcessor interface.
        /// </summary>
        public bool PostProcessAfterInstantiation(object objectInstance, string objectName)
        {
            Unregister(objectName);
            // Unregister runs before properties are set, so the logged time covers construction
            // only; returning true lets Spring go on to populate properties.
            return true;
        } //PostProcessAfterInstantiation


        /// <summary>
        /// Implements the IInstantiationAwareObjectPostProcessor interface.
        /// </summary>
        public IPropertyValues PostProcessPropertyValues(IPropertyValues pvs, PropertyInfo[] pis, object objectInstance, string objectName)
        {
            return pvs;
        } //PostProcessPropertyValues

        /// <summary>
        /// Implements the IObjectPostProcessor interface.
        /// </summary>
        public object PostProcessBeforeInitialization(object instance, string name)
        {
            return instance;
        }

        /// <summary>
        /// Implements the IObjectPostProcessor interface.
        /// </summary>
        public object PostProcessAfterInitialization(object instance, string name)
        {
            return instance;
        }
    }
}
