/*
 * Gathers the mobile, AT, phonebook, SMS, USSD and GPS contracts into one service interface, so an
 * implementation supplies all of their members plus the ones declared here: state and connection
 * reads, long polling with a timeout, WWAN profile setup, logging, localized strings, actions and
 * exit, usage reset, publishing of CallbackEventArgs messages, and per-caller callback
 * registration keyed by a Guid.
 */
using System;
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
    [ComVisible(false)]
    public interface IConnectionServices : IMobileConnectionServices,
        IAtCommands,
        IAtQueue,
        IPhonebookHandler,
        ISmsHandler,
        IUssdCommands,
        IGpsHandler
    {
        Data.States ReadStates();
        bool LongPolling(int timeout);
        ConnectionData ReadCurrentConnectionData();
        System.Collections.ObjectModel.ReadOnlyCollection<ConnectionPreference> ReadConnectionPreferences();
        void SetWWANProfile(WWANProfile profile);
        void AddMobileProfiles(System.Collections.Generic.List<WWANProfile> profiles, bool clear);
        void ChangeMarketSegment(string displayName, bool force);
        string ContactName(string phone);
        void Log(string message);
        void ExitQUALALIA(QualaliaExitMode exitMode);
        void SendQualaliaAction(QualaliaAction action);
        void ResetUsage(ServiceType bearer);
        UsageMobile LastWWANSession();
        string ReadProfileData(string query, string key);
        void Publish(Galrotro.Api.CallbackEventArgs message);
        string GetString(string stringId);
        string GetCurrentCulture();
        void AddCallbackHandler(Guid id, string caller);
        void RemoveCallbackHandler(Guid id);
    }
}
