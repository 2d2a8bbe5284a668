/*
 * Gives callers the GlobalWifi functions of a separately shipped library that is loaded at run
 * time by reflection, so they never reference that library directly. The constructor reads the
 * operator setting and loads the library from the bin directory only when the setting allows
 * GlobalWifi. It then creates the library's implementation with the same delegate handler and
 * product data. Every public call first checks that the setting allows the feature and that
 * loading succeeded; if not, it logs an error and returns without effect, giving false or a zero
 * result where a value is expected. Completion events from the loaded implementation are re-raised
 * as this class's own events through the delegate handler.
 */
#region

using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;
using static Galrotro.Platform.OPCO;
using System.Diagnostics.CodeAnalysis;

#endregion

namespace Galrotro.Core.Internals.GlobalWifi
{
    /// <summary>
    /// This class is used by the GUI only, to give the GUI access to GlobalWifi Business Logic,
    /// without the GUI being aware of the underlying dynamically loaded library.
    /// </summary>
    internal class GlobalWifi : IGlobalWifi, IL2GlobalWifi
    {
        #region Constants and Fields

        /// <summary>
        /// Library file name, appended to the bin directory to form the load path.
        /// </summary>
        private const string GlobalWifiLibraryFilename = "Galrotro.Core.GlobalWifi.dll";
        /// <summary>
        /// Full type name looked up in the loaded assembly; that type must implement IGlobalWifi
        /// and accept a delegate handler and product data as constructor arguments.
        /// </summary>
        private const string GlobalWifiClassName = "Galrotro.Core.GlobalWifi.GlobalWifi";
        /// <summary>
        /// Prefix used in the "not allowed" messages written by CheckIsAllowed.
        /// </summary>
        private const string ModuleName = "GlobalWifi";

        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "logger",
            Justification = "It's alright because we are using the LoggerProvider to get the instance of the logger and not creating it.")]
        private readonly Logger logger;

        /// <summary>
        /// Passed to the loaded implementation's constructor and used to raise this class's events.
        /// </summary>
        private readonly IL0DelegateHandler delegateHandler;
        private readonly string globalWifiLibraryPath;

        private readonly IProductData productData;
        /// <summary>
        /// True when the operator profile enables GlobalWifi; it is one of the two conditions
        /// checked by IsAllowed.
        /// </summary>
        private bool opcoAllowsGlobalWifi;

        /// <summary>
        /// Loaded implementation that each call is forwarded to; stays null when the setting
        /// disallows the feature or when loading fails before it is assigned.
        /// </summary>
        private IGlobalWifi internalGlobalWifi;

        #endregion

        #region Events

        /// <summary>
        /// Raised when the loaded implementation reports that registering finished; the result it
        /// passes is forwarded unchanged, as it is for the other four events below.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
            MessageId = "2", Justification = "TODO: justify.")]
        public event Action<L2GlobalWifiFunctionResult> RegisteringFinished;

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
            MessageId = "2", Justification = "TODO: justify.")]
        public event Action<L2GlobalWifiFunctionResult> UpdatingFinished; 

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
            MessageId = "2", Justification = "TODO: justify.")]
        public event Action<L2GlobalWifiFunctionResult> UnregisteringFinished;

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
                    MessageId = "2", Justification = "TODO: justify.")]
        public event Action<L2GlobalWifiFunctionResult> WisprLoggingOnFinished;

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
                    MessageId = "2", Justification = "TODO: justify.")]
        public event Action<L2GlobalWifiFunctionResult> WisprLoggingOffFinished;

        #endregion

        #region Interfaces

        #region IGlobalWifi Members

        public bool IsAllowed()
        {
            // Both conditions are needed because the setting may allow the feature while the
            // library failed to load and left the instance null.
            return opcoAllowsGlobalWifi && internalGlobalWifi != null;
        }

        public bool IsRegistered()
        {
            // The && short-circuits, so the loaded instance is not touched when not allowed and
            // the answer is simply false.
            return CheckIsAllowed("IsRegistered") && internalGlobalWifi.IsRegistered();
        }

        public void Register(string username, string password)
        {
            if (!CheckIsAllowed("Register"))
            {
                return;
            }

            internalGlobalWifi.Register(username, password);
        }

        public void Update(bool delta)
        {
            if (!CheckIsAllowed("Update"))
            {
                return;
            }

            internalGlobalWifi.Update(delta);
        }

        public void Unregister()
        {
            if (!CheckIsAllowed("Unregister"))
            {
                return;
            }

            internalGlobalWifi.Unregister();
        }

        public bool HasInternetConnection(out L2GlobalWifiFunctionResult result)
        {
            if (!CheckIsAllowed("HasInternetConnection"))
            {
                // Zero is the default value of the result type, so callers cannot tell "not
                // allowed" apart from a negative answer except through the error log.
                result = 0;
                return false;
            }

            return internalGlobalWifi.HasInternetConnection(out result);
        }

        public bool IsKnownSsid(string ssid, out L2GlobalWifiFunctionResult result)
        {
            if (!CheckIsAllowed("IsKnownSsid"))
            {
                result = 0;
                return false;
            }

            return internalGlobalWifi.IsKnownSsid(ssid, out result);
        }

        public void WisprLogOn(string ssid)
        {
            if (!CheckIsAllowed("WisprLogOn"))
            {
                return;
            }

            internalGlobalWifi.WisprLogOn(ssid);
        }

        public void CancelWisprLogOn(string ssid)
        {
            if (!CheckIsAllowed("CancelWisprLogOn"))
            {
                return;
            }

            internalGlobalWifi.CancelWisprLogOn(ssid);
        }

        public void WisprLogOff(string ssid)
        {
            if (!CheckIsAllowed("WisprLogOff"))
            {
                return;
            }

            internalGlobalWifi.WisprLogOff(ssid);
        }

        public void CancelWisprLogOff(string ssid)
        {
            if (!CheckIsAllowed("CancelWisprLogOff"))
            {
                return;
            }

            internalGlobalWifi.CancelWisprLogOff(ssid);

        }

        #endregion

        #endregion

        #region Constructors and Destructors

        internal GlobalWifi([SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
            MessageId = "0", Justification = "TODO: justify.")] 
            IL0DelegateHandler delegateHandler, [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
            MessageId = "1", Justification = "TODO: justify.")] IProductData productData)
        {
            // Both arguments are checked first because both are later passed to the loaded
            // implementation, and the delegate handler is also needed to raise events.
            if (null == delegateHandler)
            {
                throw new ArgumentNullException("delegateHandler");
            }

            if (null == productData)
            {
                throw new ArgumentNullException("productData");
            }

            // ReSharper disable DoNotCallOverridableMethodsInConstructor
            this.delegateHandler = delegateHandler;
            this.productData = productData;

            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GlobalWifi, "GLWIFI");

            var bin = EnvironmentData.GetInstance().FileSystem.BinDirectory;
            // Bin directory and file name are joined with no separator between them, so the
            // directory value must already end with one for the path to be valid.
            globalWifiLibraryPath = String.Format("{0}{1}", bin, GlobalWifiLibraryFilename);

            internalGlobalWifi = null;

            // The operator setting is read only once, at construction, so later profile changes
            // are not picked up by this instance.
            opcoAllowsGlobalWifi = OpcoSettings.Profile.Misc.GlobalWiFi;

            // Without the setting, no load is attempted and the library file is not even checked
            // for.
            if (opcoAllowsGlobalWifi)
            {
                LoadInternalGlobalWifi();
            }

            // ReSharper restore DoNotCallOverridableMethodsInConstructor
        }

        #endregion

        #region Other Methods

        /// <summary>
        /// Shared gate for every forwarding method. It logs "&lt;module&gt;.&lt;function&gt;: not
        /// allowed" at error level and returns false. For example, Register yields
        /// "GlobalWifi.Register: not allowed".
        /// </summary>
        private bool CheckIsAllowed(string functionName)
        {
            if (!IsAllowed())
            {
                logger.Log(TraceLevel.Error, "{0}.{1}: not allowed", ModuleName, functionName);
                return false;
            }
            return true;
        }

        private void OnRegisteringFinished(L2GlobalWifiFunctionResult result)
        {
            // Passes this class's own event and the result to the delegate handler, which performs
            // the invocation; the four handlers below follow the same pattern.
            this.delegateHandler.SyncInvoke(RegisteringFinished, result);
        }

        private void OnUnregisteringFinished(L2GlobalWifiFunctionResult result)
        {
            this.delegateHandler.SyncInvoke(UnregisteringFinished, result);
        }

        private void OnUpdatingFinished(L2GlobalWifiFunctionResult result)
        {
            this.delegateHandler.SyncInvoke(UpdatingFinished, result);
        }

        private void OnWisprLoggingOffFinished(L2GlobalWifiFunctionResult result)
        {
            this.delegateHandler.SyncInvoke(WisprLoggingOffFinished, result);
        }

        private void OnWisprLoggingOnFinished(L2GlobalWifiFunctionResult result)
        {
            this.delegateHandler.SyncInvoke(WisprLoggingOnFinished, result);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "TODO: justify.")]
        private void LoadInternalGlobalWifi()
        {
            // A missing file is logged but not thrown, leaving the instance null so that IsAllowed
            // returns false.
            if (!File.Exists(globalWifiLibraryPath))
            {
                logger.Log(TraceLevel.Error, "File {0} is missing, although it is installed", globalWifiLibraryPath);
            }
            else
            {
                try
                {
                    // Any exception from loading, type lookup, construction or subscription is
                    // caught below and logged, so a broken library disables the feature rather
                    // than failing the wrapper's construction.
                    var globalWifiAssembly = Assembly.LoadFrom(globalWifiLibraryPath);

                    if (globalWifiAssembly == null)
                    {
                        logger.Log(TraceLevel.Error, "Global Wifi assembly is null");
                        return;
                    }

                    var globalWifiType = globalWifiAssembly.GetType(GlobalWifiClassName);

                    if (globalWifiType == null)
                    {
                        logger.Log(TraceLevel.Error, "Global Wifi class is null");
                        return;
                    }

                    // Mono resolves the SDK types when it compiles the constructor: run the static
                    // constructor (its AssemblyResolve handler) first.
                    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(globalWifiType.TypeHandle);
                    // The as cast yields null if the created object does not implement
                    // IGlobalWifi; the first subscription below then throws, the exception is
                    // caught and logged, and the field stays null.
                    internalGlobalWifi =
                        Activator.CreateInstance(globalWifiType, new object[] { delegateHandler, productData }) as
                        IGlobalWifi;

                    // Subscribing connects the loaded instance's completion events to the On
                    // handlers above, which re-raise them to this class's subscribers; without it
                    // the wrapper's events would never fire.
                    internalGlobalWifi.RegisteringFinished += OnRegisteringFinished;
                    internalGlobalWifi.UnregisteringFinished += OnUnregisteringFinished;
                    internalGlobalWifi.UpdatingFinished += OnUpdatingFinished;
                    internalGlobalWifi.WisprLoggingOffFinished += OnWisprLoggingOffFinished;
                    internalGlobalWifi.WisprLoggingOnFinished += OnWisprLoggingOnFinished;
                }
                catch (Exception e)
                {
                    // Only logged; no exception from loading the library propagates out of the
                    // constructor.
                    logger.Log(TraceLevel.Error, e);
                }
            }
        }

        #endregion
    }
}
