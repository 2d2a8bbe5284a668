/*
 * Satisfies IJalnetiaSimToolkit without working behavior: the Status getter and all five request
 * methods throw NotImplementedException, and nothing in the class raises any of its seven events.
 * Code that reaches SIM toolkit operations through this type must not call these members.
 */
using System;
using System.Collections.Generic;
using Galrotro.Jalnetia.Contracts;

namespace Galrotro.Jalnetia.Mbnsdk
{
    public class JalnetiaDSSimToolkit : IJalnetiaSimToolkit
    {
        #region IJalnetiaSimToolkit Members

        /// <summary>
        /// Reading Status throws, so code that reads or logs the toolkit's properties fails at this
        /// point.
        /// </summary>
        public JalnetiaSimToolStatus Status
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Like the other request methods, it throws before touching any argument, so no argument
        /// is checked.
        /// </summary>
        public void ReadProfile(JalnetiaSimToolProfileStorage strorage, object state)
        {
            throw new NotImplementedException();
        }

        public void WriteProfile(IJalnetiaSimToolProfile profile, object state)
        {
            throw new NotImplementedException();
        }

        public void ActivateProfile(JalnetiaSimToolActivateAction action, object state)
        {
            throw new NotImplementedException();
        }

        public void AnswerCommand(bool responseExpected, string response, object state)
        {
            throw new NotImplementedException();
        }

        public void ExecuteCommand(string command, object state)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Events

        /// <summary>
        /// The events exist only to satisfy IJalnetiaSimToolkit, so subscribing has no effect.
        /// </summary>
        public event JalnetiaActionWithResult<bool> OnEnabledChanged;

        public event JalnetiaActionWithResult<JalnetiaSimToolStatus> OnActivateProfile;

        public event JalnetiaActionWithResult<IList<IJalnetiaSimToolProfile>> OnReadProfile;

        public event JalnetiaActionWithResult<IJalnetiaSimToolProfile> OnWriteProfile;

        public event JalnetiaActionWithResult<string> OnAnswerCommand;

        public event Action<string> OnProactiveCommand;

        public event Action<string> OnExecuteCommand;

        #endregion
    }
}
