/*
 * Defines SIM toolkit control: reading, writing and activating toolkit profiles, and answering and
 * executing command strings. Requests return void and take a caller state object, and outcomes
 * arrive through events, most of them carrying an IJalnetiaRequestResult.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.Jalnetia.Contracts
{
    public interface IJalnetiaSimToolkit
    {
        //Properties

        /// <summary>
        /// Kit status
        /// </summary>
        JalnetiaSimToolStatus Status { get; }


        //Methods

        void ReadProfile(JalnetiaSimToolProfileStorage strorage, object state);

        void WriteProfile(IJalnetiaSimToolProfile profile, object state);

        void ActivateProfile(JalnetiaSimToolActivateAction action, object state);

        void AnswerCommand(bool responseExpected, string response, object state);

        void ExecuteCommand(string command, object state);


        //Events

        event JalnetiaActionWithResult<bool> OnEnabledChanged;

        event JalnetiaActionWithResult<JalnetiaSimToolStatus> OnActivateProfile;

        /// <summary>
        /// Reading one storage yields a list, so a single request may report several profiles.
        /// </summary>
        event JalnetiaActionWithResult<IList<IJalnetiaSimToolProfile>> OnReadProfile;

        event JalnetiaActionWithResult<IJalnetiaSimToolProfile> OnWriteProfile;

        event JalnetiaActionWithResult<string> OnAnswerCommand;

        /// <summary>
        /// Carries only a command string with no request result, so handlers cannot match it to a
        /// caller's state object.
        /// </summary>
        event Action<string> OnProactiveCommand;

        event Action<string> OnExecuteCommand;
    }

    public interface IJalnetiaSimToolProfile
    {
        //Properties

        /// <summary>
        /// Profile storage
        /// </summary>
        JalnetiaSimToolProfileStorage Storage { get; }

        /// <summary>
        /// Facilities
        /// </summary>
        string Facilities { get; }
    }
}
