/*
 * Runs commands looked up by key. A static dictionary maps each IKeyObject.Key to an ObjectFactory
 * key, and ObjectFactory supplies the ICommand that is executed. The dictionary is shared by all
 * callers and is replaced by each constructor call, so a CommandFactory must be created before the
 * static methods are used. PerformCommand checks CanPerformCommand first; when either lookup
 * fails, it logs a warning and does not run the command.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.LogEngine;
using Galrotro.Gui.Interfaces.Common;
using QUALALIA.InstanceProvider.Impl;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// command factory
    /// </summary>
    public sealed class CommandFactory
    {
        private static readonly Logger Logger        = LoggerProvider.GetKnownLogger(KnownLoggerType.UI); 
        /// <summary>
        /// The dictionary starts empty, so until a CommandFactory is built every CanPerformCommand
        /// call returns false.
        /// </summary>
        private static Dictionary<string, string> commandDictionary = new Dictionary<string, string>();


        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="commandDictionary">command info</param>
        public CommandFactory(Dictionary<string, string> commandDictionary)
        {
            CommandFactory.commandDictionary = commandDictionary;
        }

        /// <summary>
        /// executes given command object
        /// </summary>
        /// <param name="keyObject">key object</param>
        /// <param name="parameter">parameters</param>
        public static void PerformCommand(IKeyObject keyObject, params object[] parameter)
        {
            if(!CanPerformCommand(keyObject))
            {
                Logger.Log(TraceLevel.Warning, "Command object not found for keyObject \"{0}\"", keyObject.Key);
                return;
            }

            var command = GetCommand(keyObject);

            command.Execute(parameter);
        }

        /// <summary>
        /// gets whether the command can be executed or not
        /// </summary>
        /// <param name="keyObject">key object</param>
        /// <returns>boolean status</returns>
        public static bool CanPerformCommand(IKeyObject keyObject)
        {
            string commandKey;

            // The check has two steps: the key must be in the dictionary, and the name it maps to
            // must be registered in ObjectFactory. A null keyObject throws when Key is read.
            if (!commandDictionary.TryGetValue(keyObject.Key, out commandKey))
            {
                return false;
            }

            return ObjectFactory.ContainsObject(commandKey);
                
        }


        /// <summary>
        /// get command
        /// </summary>
        /// <param name="keyObject">key object</param>
        /// <returns>a generic ICommand interface</returns>
        private static ICommand GetCommand(IKeyObject keyObject)
        {
            ICommand command = null;

            try
            {
                string commandObjectKey = commandDictionary[keyObject.Key];

                command = ObjectFactory.GetObject<ICommand>(commandObjectKey);
            }
            catch (Exception e)
            {
                // Any failure from the dictionary lookup or from ObjectFactory is logged here, and
                // the method then returns null.
                Logger.Log(TraceLevel.Error, e, string.Format(@"Command object not found for ""{0}""", keyObject.Key));
            }

            return command;
        }
    }
}
