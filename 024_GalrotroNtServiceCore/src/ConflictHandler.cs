/*
 * Loads a DLL named by the caller from the application base directory and creates the first type
 * in it that implements an interface named IConflictResolver. It then calls Deactivate or
 * Reactivate on that instance with the given logger. Failures come back as false plus a message
 * instead of an exception. Deriving from MarshalByRefObject lets the class be called through a
 * proxy from another application domain.
 */
using System;
using System.IO;
using System.Reflection;

using Galrotro.Base.Contracts;

namespace Galrotro.NtService.Core
{
    internal class ConflictHandler : MarshalByRefObject
    {
        internal const string TypeFullName = "Galrotro.NtService.Core.ConflictHandler";
        private const string InterfaceTypeName = "IConflictResolver";

        public bool Deactivate(ILogger logger, string specialDllName, out string message)
        {
            IConflictResolver conflictHandler = LoadConflictHandler(specialDllName, out message);

            if (null == conflictHandler)
            {
                return false;
            }

            conflictHandler.Deactivate(logger);
            return true;
        }

        public bool Reactivate(ILogger logger, string specialDllName, out string message)
        {
            IConflictResolver conflictHandler = LoadConflictHandler(specialDllName, out message);

            if (null == conflictHandler)
            {
                return false;
            }

            conflictHandler.Reactivate(logger);
            return true;
        }

        /// <summary>
        /// The separator is dropped when the base directory already ends with one: base D\ with
        /// name X gives D\X.dll, not D\\X.dll. GetInterface matches by name only, so a same-named
        /// but different interface causes an InvalidCastException, which the catch turns into null.
        /// message is GetInterface when no type matches; otherwise it holds the full exception
        /// text.
        /// </summary>
        private static IConflictResolver LoadConflictHandler(string specialDllName, out string message)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory;
            string separator = Path.DirectorySeparatorChar.ToString();
            
            if (path.EndsWith(separator, StringComparison.Ordinal))
            {
                separator = string.Empty;
            }

            string assemblyName = string.Format("{0}{1}{2}.dll", path, separator, specialDllName);

            try
            {
                Assembly assembly = Assembly.LoadFile(assemblyName);
                Type[] types = assembly.GetTypes();
                
                foreach (Type t in types)
                {
                    if (t.GetInterface(InterfaceTypeName) != null)
                    {
                        message = null;
                        return (IConflictResolver)Activator.CreateInstance(t);
                    }
                }

                message = "GetInterface";
                return null;
            }
            catch (Exception e)
            {
                message = e.ToString();
                return null;
            }
        }
    }
}
