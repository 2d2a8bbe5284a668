/*
 * Maps a requested interface type to an object obtained from CoreDependencyInjector, so callers
 * can reach core services through the ICoreInstanceProvider contract without calling the injector
 * themselves. A single shared provider is reached through Instance, which creates it once under a
 * lock. GetInstanceOf<T> then compares typeof(T) against a fixed list of interfaces and returns
 * the matching injector result cast to T. Several interfaces are answered by the same injector
 * method, and any type outside the list ends in an ArgumentException. The class holds no
 * per-instance state, so each call depends only on T and on what the injector returns.
 */
using System;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Data;
using Galrotro.DeviceAccess.Factory;
using Galrotro.LogEngine;

namespace Galrotro.Core.CoreInstanceProvider
{
    public class CoreInstanceProvider : ICoreInstanceProvider
    {
        /// <summary>
        /// Created once when the type is initialized, from LoggerProvider's known FACTORY logger
        /// category with the name "FACTORY". Because it is static, every instance shares it.
        /// </summary>
        private static readonly Logger factoryLogger = LoggerProvider.GetKnownLogger(KnownLoggerType.FACTORY, "FACTORY");
        
        /// <summary>
        /// Exposes the static factory logger to code in the same assembly; nothing in this class
        /// writes to it.
        /// </summary>
        internal static Logger FactoryLogger
        {
            get { return CoreInstanceProvider.factoryLogger; }
        }
        
        /// <summary>
        /// Private lock object that guards creation of the singleton, so no outside code can lock
        /// on it and stall Instance.
        /// </summary>
        private static readonly object singletonLock = new Object();
        /// <summary>
        /// Stays null until the first read of Instance, after which it holds the one provider for
        /// the rest of the process.
        /// </summary>
        private static CoreInstanceProvider singleton = null;
        
        public static CoreInstanceProvider Instance
        {
            get
            {
                // Fast path: once the singleton exists, reads return it without taking the lock.
                if (singleton == null)
                {
                    lock (singletonLock)
                    {
                        // Checked again inside the lock because two threads can both see null
                        // above. The second thread to enter finds the instance already built and
                        // does not create another.
                        if (singleton == null)
                        {
                            singleton = new CoreInstanceProvider();
                        }
                    }
                }
                return singleton;
            }
        }
        
        /// <summary>
        /// Gets instance of the given interface type from Core.
        /// Throws an ArgumentException if the type is not provided.
        /// </summary>
        /// <typeparam name="T">Type that should be returned</typeparam>
        public T GetInstanceOf<T>()
        {
            // Matching uses exact Type equality, so asking for a concrete class, a base interface
            // or a derived interface of a listed type does not match. Such a request falls through
            // to the exception at the end.
            Type type = typeof(T);

            if (type == typeof(IL2CoreGuiSeparation))
            {
                // The double cast through object is needed because the compiler cannot convert the
                // injector's return type straight to an unconstrained T. At run time it succeeds
                // only if the returned object implements T, otherwise an InvalidCastException is
                // thrown; a null result is passed back as null.
                return (T)(object) CoreDependencyInjector.GetCoreGuiSeparation();
            }
            if (type == typeof(IQualaliaProgramsHandler))
            {
                return (T)(object) CoreDependencyInjector.GetQualaliaProgramsHandler();
            }
            if (type == typeof(IL2MobileCore))
            {
                return (T)(object) CoreDependencyInjector.GetalvoZoCore();
            }
            if (type == typeof(IL2AbcHandler))
            {
                // IL2AbcHandler, IL2WlanService and IL2CoreLogic are all answered by
                // GetMainCoreServiceManager. For example, GetInstanceOf<IL2CoreLogic>() fails the
                // first five checks and returns the result of the same injector call as
                // GetInstanceOf<IL2AbcHandler>().
                return (T)(object) CoreDependencyInjector.GetMainCoreServiceManager();
            }
            if (type == typeof(IL2WlanService))
            {
                return (T)(object) CoreDependencyInjector.GetMainCoreServiceManager();
            }
            if (type == typeof(IL2CoreLogic))
            {
                return (T)(object) CoreDependencyInjector.GetMainCoreServiceManager();
            }
            if (type == typeof(IVpnHandler))
            {
                return (T)(object) CoreDependencyInjector.GetVpnHandler();
            }
            if (type == typeof(IUiSynchronizationProvider))
            {
                // The result is held in a variable of the interface type and cast directly, since
                // C# allows an explicit conversion from an interface type to a type parameter.
                IUiSynchronizationProvider uiSynchronizationProvider = CoreDependencyInjector.GetUiSynchronizationProvider();
                return (T)uiSynchronizationProvider;
            }
            if (type == typeof(IL2WlanManager))
            {
                return (T)(object) CoreDependencyInjector.GetWlanManager();
            }
            if (type == typeof(IGuiVisibles))
            {
                return (T)(object) CoreDependencyInjector.GetGuiVisibles();
            }
            if (type == typeof(ISimSwapHandler))
            {
                return (T)(object) CoreDependencyInjector.GetSimSwapHandler();
            }
            if (type == typeof(IGuiPersistence))
            {
                return (T)(object) CoreDependencyInjector.GetGuiPersistence();
            }
            if (type == typeof(IMobileConnectionServices))
            {
                // IMobileConnectionServices is answered by the manager call, while IL2MobileCore
                // above is answered by GetalvoZoCore.
                return (T)(object) CoreDependencyInjector.GetalvoZoManager();
            }
            if (type == typeof(IFirstNwSearchTimeout))
            {
                return (T)(object) CoreDependencyInjector.GetFirstNwSearchTimeout();
            }
            if (type == typeof(IRunQuickStartSelection))
            {
                // Cast without going through object, which compiles only because the injector
                // method's declared return type already permits a direct explicit conversion to T.
                return (T) CoreDependencyInjector.GetRunQuickStartSelection();
            }
            if (type == typeof(IAccountAndMarketSegmentRequester))
            {
                return (T)(object) CoreDependencyInjector.GetAccountAndMarketSegmentRequester();
            }
            if (type == typeof(ISmsAppStarter))
            {
                return (T)(object) CoreDependencyInjector.GetSmsAppStarter();
            }
            if (type == typeof(IPinPukHandler))
            {
                return (T)(object) CoreDependencyInjector.GetPinPukHandler();
            }
            if (type == typeof(IUltraCardModel))
            {
                return (T)(object) CoreDependencyInjector.GetUltraCardModel();
            }
            if (type == typeof(IIpConnection))
            {
                return (T)(object) CoreDependencyInjector.GetIpConnection();
            }
            if (type == typeof(IStartAndExitModel))
            {
                return (T)(object) CoreDependencyInjector.GetStartAndExitModel();
            }
            if (type == typeof(IConfigurationChangesHandler))
            {
                return (T)(object) CoreDependencyInjector.GetConfigurationChangesHandler();
            }
            if (type == typeof(IUssdHandler))
            {
                return (T)(object) CoreDependencyInjector.GetUssdHandler();
            }
            if (type == typeof(IAtCommands))
            {
                // IAtCommands and IAtQueue share GetAtCommandsManager. Likewise, ISmsHandler and
                // ISmsIndicator share GetSmsManager, and IUssdCommands and ITestSpecialUssd share
                // GetUssdCommandsManager further down.
                return (T)(object) CoreDependencyInjector.GetAtCommandsManager();
            }
            if (type == typeof(IAtQueue))
            {
                return (T)(object) CoreDependencyInjector.GetAtCommandsManager();
            }
            if (type == typeof(IUssdCommands))
            {
                return (T)(object) CoreDependencyInjector.GetUssdCommandsManager();
            }
            if (type == typeof(IL2ConflictHandling))
            {
                return (T)(object) CoreDependencyInjector.GetConflictHandling();
            }
            if (type == typeof(IL2LanManager))
            {
                return (T)(object) CoreDependencyInjector.GetLanManager();
            }
            if (type == typeof(IPhonebookHandler))
            {
                return (T)(object) CoreDependencyInjector.GetPhonebookManager();
            }
            if (type == typeof(ISmsHandler))
            {
                return (T)(object) CoreDependencyInjector.GetSmsManager();
            }
            if (type == typeof(ISmsIndicator))
            {
                return (T)(object) CoreDependencyInjector.GetSmsManager();
            }
            if (type == typeof(IDialUpUi))
            {
                return (T)(object) CoreDependencyInjector.GetDialUpUi();
            }
            if (type == typeof(IConnectionUi))
            {
                return (T)(object) CoreDependencyInjector.GetConnectionUi();
            }
            if (type == typeof(IGpsHandler))
            {
                return (T)(object) CoreDependencyInjector.GetGpsManager();
            }
            if (type == typeof(IMessageDistributor))
            {
                return (T)(object) CoreDependencyInjector.GetMessageDistributor();
            }
            if (type == typeof(IWebUiSettingsHandler))
            {
                return (T) CoreDependencyInjector.GetWebUiSettingsHandler();
            }
            if (type == typeof(IL2SessionManager))
            {
                return (T)(object) CoreDependencyInjector.GetSessionManager();
            }
            if (type == typeof(IL2NicData))
            {
                return (T)(object) CoreDependencyInjector.GetNicData();
            }
            if (type == typeof(IDiagnosticsAccessor))
            {
                return (T) CoreDependencyInjector.GetDiagnosticsAccessor();
            }
            if (type == typeof(IRasAccess))
            {
                return (T)(object) CoreDependencyInjector.GetRasAccess();
            }
            if (type == typeof(ITestSpecialUssd))
            {
                // Routed to the USSD commands manager, the same injector call that serves
                // IUssdCommands.
                return (T)(object) CoreDependencyInjector.GetUssdCommandsManager();
            }
            if (type == typeof(IL1DialUpHandler))
            {
                return (T) CoreDependencyInjector.GetIL1DialUpHandler();
            }
            if (type == typeof(IL2GlobalWifi))
            {
                return (T)(object) CoreDependencyInjector.GetGlobalWifi();
            }
            CoreDependencyInjector.GetWebUiSettingsHandler();
            // Reached only when T matches none of the listed interfaces, and the message includes
            // the type's full name. For example, a request for IDisposable fails with "Required
            // type not provided: System.IDisposable".
            throw new ArgumentException("Required type not provided: " + type);
        }
    }
}
