using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Factory;
using Galrotro.DeviceAccess.Interfaces;
using Galrotro.Jalnetia.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Jalnetia
{
    /// <summary>
    /// Loads a JALNETIA library, obtains its manager through the static GetInstance method on a
    /// background thread, and exposes the layer-one handlers built on it.
    /// </summary>
    internal class JalnetiaSdkAbstractionLevel : IJalnetiaSdkAbstractionLevel, ISdkAbstractionLevel
    {
        #region Constants

        private const string JalnetiaManagerClassTemplate = "{0}.JalnetiaManager";
        private const string GetInstanceMethodName = "GetInstance";

        #endregion

        #region Fields

        private readonly Logger logger;
        private readonly IL0DelegateHandler delegateHandler;

        private MobileDeviceAccess mobileDeviceAccess;
        private bool generated;
        private readonly Object generatedLock;

        #endregion
        
        #region IJalnetiaSdkAbstractionLevel Members

        public object GetJalnetiaManager(string libraryName, string libraryNamespace, string libraryPath)
        {
            JalnetiaLibraryInfo library = new JalnetiaLibraryInfo(libraryName, libraryNamespace, libraryPath);

            library.ResetEvent = new ManualResetEvent(false);
            // The assembly is loaded here on the calling thread, so a bad path throws to the
            // caller before any thread is started.
            library.Assembly = Assembly.LoadFrom(library.LibraryPath);

            Thread createManager = new Thread(GettingManager);
            createManager.Name = "JALNETIA";
            createManager.Start(library);

            // Blocks until the JALNETIA thread signals, however creation ended. Manager is null when
            // it could not be created, so callers must handle a null result.
            library.ResetEvent.WaitOne();

            return library.Manager;
        }

        public void AttachToObjects(object jalnetiaManager)
        {
            IJalnetiaManager manager = jalnetiaManager as IJalnetiaManager;

            // Any object that is not an IJalnetiaManager, not only null, is rejected with
            // ArgumentNullException.
            if (manager == null)
            {
                throw new ArgumentNullException("jalnetiaManager");
            }

            GenerateAndLinkObjects();

            mobileDeviceAccess.AttachToObjects(manager);
        }

        public void DetachFromObjects()
        {
            // Makes sure the object exists before detaching, so detach before any attach does not
            // hit a null reference.
            GenerateAndLinkObjects();

            mobileDeviceAccess.DetachFromObjects();
        }

        #endregion

        #region ISdkAbstractionLevel Members

        public IL1AtCommands AtCommands
        {
            get { return AtCommandsOnJalnetia.GetObject(this.delegateHandler); }
        }

        public IL1UssdCommands UssdCommands
        {
            get { return UssdCommandsOnJalnetia.GetObject(this.delegateHandler); }
        }

        public IL1MobileDeviceAccess MobileDeviceAccess
        {
            get { return GetalvoZoDeviceAccess(); }
        }

        public IL1PhonebookHandler PhonebookHandler
        {
            get { return PhonebookHandlerOnJalnetia.GetObject(); }
        }

        public IL1SmsHandler SmsHandler
        {
            get { return SmsHandlerOnJalnetia.GetObject(this.delegateHandler); }
        }

        #endregion

        #region Constructors

        public JalnetiaSdkAbstractionLevel(IL0DelegateHandler delegateHandler)
        {
            if (delegateHandler == null) throw new ArgumentNullException("delegateHandler");

            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.InternalSDK, "DSAL");
            this.delegateHandler = delegateHandler;

            mobileDeviceAccess = null;
            generated = false;
            generatedLock = new object();
        }

        #endregion

        #region Other private methods

        private IL1MobileDeviceAccess GetalvoZoDeviceAccess()
        {
            GenerateAndLinkObjects();
            return mobileDeviceAccess;
        }

        /// <summary>
        /// Creates MobileDeviceAccess at most once; the lock keeps concurrent callers from building
        /// two instances. Later calls return at once.
        /// </summary>
        private void GenerateAndLinkObjects()
        {
            lock (generatedLock)
            {
                if (generated == true) return;

                mobileDeviceAccess = new MobileDeviceAccess(delegateHandler, this);

                generated = true;
            }
        }

        /// <summary>
        /// Thread to create JALNETIA Manager
        /// </summary>
        /// <param name="parameter">JalnetiaLibraryInfo of the library to load</param>
        private void GettingManager(object parameter)
        {
            JalnetiaLibraryInfo library = (JalnetiaLibraryInfo)parameter;
            string libraryName = library.LibraryName;
            string libraryNamespace = library.LibraryNamespace;
            ManualResetEvent resetEvent = library.ResetEvent;
            Assembly assembly = library.Assembly;

            try
            {
                logger.Log(TraceLevel.Info, "GettingManager: {0}", libraryNamespace);

                // For a namespace "X" the looked-up type is "X.JalnetiaManager".
                string type = string.Format(JalnetiaManagerClassTemplate, libraryNamespace);
                Type jalnetiaManagerType = assembly.GetType(type);

                if (jalnetiaManagerType == null)
                {
                    logger.Log(TraceLevel.Error, "GettingManager: type {0} is not found", type);
                    return;
                }

                BindingFlags flags = BindingFlags.Static | BindingFlags.Public;
                MethodInfo getInstanceMethod = jalnetiaManagerType.GetMethod(GetInstanceMethodName, flags);

                if (getInstanceMethod == null)
                {
                    logger.Log(TraceLevel.Error, "GettingManager: method {0} is not found", GetInstanceMethodName);
                    return;
                }

                // The library name is passed upper-cased to the JALNETIA logger.
                IJalnetiaLogger jalnetiaLogger = new JalnetiaLogger(libraryName.ToUpper());
                IJalnetiaTickProvider tickProvider = new JalnetiaTickProvider();

                KeyProvider keyProvider = new KeyProvider();
                string parm;

                try
                {
                    // First try to get licence key for FIPS 140-2 compatible key
                    parm = keyProvider.GetKey();
                    // The "as" cast leaves Manager null when GetInstance returns something that is
                    // not an IJalnetiaManager; that null is what routes to the legacy key below.
                    library.Manager = getInstanceMethod.Invoke(null, new object[] { parm, jalnetiaLogger, tickProvider }) as IJalnetiaManager;
                }
                catch (Exception)
                {
                    // FIPS 140-2 failed; one more attempt follows below
                    library.Manager = null;
                }
        
                // Null here covers both a thrown exception and a non-IJalnetiaManager result from the
                // first key.
                if (library.Manager != null)
                {
                    logger.Log(TraceLevel.Info, "JALNETIA SDK {0} support (FIPS 140-2)", libraryName);
                }
                else
                {
                    logger.Log(TraceLevel.Warning, "Not FIPS 140-2 compatible, trying secure GetInstance(MD5) for {0}", libraryName);
                    // KeyProvider builds one form of key, so the second attempt takes a fresh one.
                    // It is not wrapped locally; if it throws, the outer catch logs it and Manager
                    // stays null.
                    parm = keyProvider.GetKey();
                    library.Manager = getInstanceMethod.Invoke(null, new object[] { parm, jalnetiaLogger, tickProvider }) as IJalnetiaManager;
                }

                if (library.Manager == null)
                {
                    logger.Log(TraceLevel.Error, "library.Manager of {0} is null!", libraryName);
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
            finally
            {
                // Set in finally so the caller waiting in GetJalnetiaManager always wakes, even when
                // the type or method is missing or GetInstance throws; without it that caller
                // would block forever.
                resetEvent.Set();
            }
        }

        #endregion
    }
}
