using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Galrotro.MisaliaApi.Contracts;

namespace Galrotro.MisaliaApi {
    /// <summary>
    /// Represents the set of service modules.
    /// </summary>
    public class ServiceModules : IServiceModules {
        /// <summary>
        /// The list is handed out by Modules, so callers can change it directly and bypass the
        /// duplicate check in Add.
        /// </summary>
        private List<IServiceModule> modules;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ServiceModules() {
            modules = new List<IServiceModule>();
        }

        /// <summary>
        /// Prints out the module data.
        /// </summary>
        public override string ToString() {
            StringBuilder strBld;
            try {
                strBld = new StringBuilder(300);
                // The loop variable is the concrete type, so any IServiceModule of another class
                // throws InvalidCastException, and the catch returns the exception text instead.
                foreach (ServiceModule sm in modules)
                    strBld.AppendLine(sm.ToString());

                return strBld.ToString();
            } catch (Exception e) {
                return "ServiceModules:Print=" + e.ToString();
            }
        }

        /// <summary>
        /// Retrieves the number of modules in the list. Does nothing more than consult the inner list count property.
        /// </summary>
        public int Count {
            get { return modules.Count; }
        }

        /// <summary>
        /// Retrieves the inner modules list.
        /// </summary>
        public List<IServiceModule> Modules {
            get { return modules; }
        }

        /// <summary>
        /// Retrieves a single item at a given index.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if the index is out of bound.</exception>
        public IServiceModule this[int index] {
            get {
                if (index < 0 || index >= modules.Count)
                    throw new ArgumentOutOfRangeException("index");

                return modules[index];
            }
        }

        /// <summary>
        /// Retrieves a single item given a bearer type.
        /// </summary>
        /// <param name="bearer">Bearer type.</param>
        public IServiceModule this[string bearer] {
            get {
                // Compares the enum name with ordinal, case-sensitive string equality; a module of
                // another concrete class throws InvalidCastException. The first match wins, and
                // null is returned when nothing matches.
                foreach (ServiceModule sm in modules) {
                    if (sm.ModuleType.ToString() == bearer)
                        return sm;
                }
                return null;
            }
        }

        /// <summary>
        /// Retrieves a single item given a bearer type.
        /// </summary>
        /// <param name="bearer">Bearer type.</param>
        public IServiceModule this[RankModuleType bearer] {
            get {
                // Returns the first match, or null when no module has that type.
                foreach (ServiceModule sm in modules) {
                    if (sm.ModuleType == bearer)
                        return sm;
                }
                return null;
            }
        }

        /// <summary>
        /// Adds a module to the inner list.
        /// </summary>
        /// <param name="sm">The service module to add.</param>
        /// <exception cref="InvalidOperationException">Thrown if the module already exists in the list.</exception>
        public IServiceModule Add(IServiceModule sm) {
            // At most one module per type. The check runs before the cast below, so a duplicate
            // throws InvalidOperationException even when sm is not a ServiceModule.
            foreach (ServiceModule config in modules) {
                if (config.ModuleType == sm.ModuleType)
                    throw new InvalidOperationException("ServiceModules.Add: Bearer=" + sm.ModuleType + " already in list!");
            }

            // Stores a copy rather than the caller's object, so later edits to the argument do not
            // reach the list; the returned copy is the live entry. The copy constructor drops
            // Index, so it is restored on the next line.
            ServiceModule smc = new ServiceModule((ServiceModule)sm);
            smc.Index = sm.Index;
            modules.Add(smc);
            return smc;
        }

        /// <summary>
        /// Add a module to the inner list.
        /// </summary>
        /// <param name="bearer">Connection type.</param>
        /// <param name="enabled">true: Service module enabled.</param>
        /// <param name="visible">true: Service module visible.</param>
        /// <param name="autoConnect">true: Service module enabled for AutoConnect.</param>
        /// <param name="autoDisconnect">true: Service module enabled for AutoDisconnect.</param>
        /// <param name="index">Service module index.</param>
        /// <exception cref="InvalidOperationException">Thrown if the module already exists in the list.</exception>
        public IServiceModule Add(RankModuleType bearer, bool enabled, ModuleVisibility visible, bool autoConnect, bool autoDisconnect, int index) {
            foreach (ServiceModule config in modules) {
                if (config.ModuleType == bearer)
                    throw new InvalidOperationException("ServiceModules.Add: Bearer=" + bearer + " already in list!");
            }
            ServiceModule sm = new ServiceModule(bearer, enabled, visible, autoConnect, autoDisconnect, index);
            modules.Add(sm);
            return sm;
        }

        /// <summary>
        /// Generates the list of bearer types for the current inner list.
        /// </summary>
        /// <returns>Returns the list of bearers.</returns>
        public List<RankModuleType> BearerTypes() {
            // Sorts the stored list in place, so this call changes the enumeration order and index
            // lookups. List.Sort is not stable, so modules with the same Index may come out in any
            // order.
            modules.Sort(delegate(IServiceModule p1, IServiceModule p2) {
                return p1.Index.CompareTo(p2.Index);
            }); 

            return modules.ConvertAll<RankModuleType>(
                delegate(IServiceModule p) {
                    return p.ModuleType;
                }
            );
        }

        /// <summary>
        /// Clears the inner list.
        /// </summary>
        public void Clear() {
            modules.Clear();
        }

        /// <summary>
        /// Enumerates the modules of the inner list.
        /// </summary>
        public IEnumerator<IServiceModule> GetEnumerator() {
            // Enumerates the live list, so changing it while enumerating throws.
            foreach (IServiceModule s in modules) yield return s;
        } 
    }
}
