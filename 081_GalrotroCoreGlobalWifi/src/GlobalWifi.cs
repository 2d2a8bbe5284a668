namespace Galrotro.Core.GlobalWifi
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using Galrotro.Base.Contracts;
    using Galrotro.Core.Contracts;
    using Galrotro.Core.Interfaces;
    using Galrotro.LogEngine;
    using CSL.LightweightConnectionClient;
    using CSL.LightweightConnectionClient.Exceptions;

    internal class GlobalWifi : IGlobalWifi, IL2GlobalWifi
    {
        #region Constants
        /// <summary>
        /// The loop sleeps this long after each cycle, so an authorization check runs about once an
        /// hour. Together with MaxDirectoryUpdateCounter this spaces directory updates about 12
        /// hours apart.
        /// </summary>
        private const int AuthorizationAndDirectoryUpdateTimeout = 60 * 60 * 1000; // in ms = 1 hour
        /// <summary>
        /// This is the longest the loop waits for OnAuthorizationCheckCompleted to signal. If no
        /// callback arrives, the cycle goes on to the directory update after 60 s anyway.
        /// </summary>
        private const int AuthorizationUpdateTimeout = 60 * 1000; // in ms = 60 s
        /// <summary>
        /// A directory update runs on every 12th cycle. The counter is set to 11 after an update
        /// starts and drops by one per cycle, so 11 cycles are skipped. At one hour per cycle that
        /// is about 12 hours.
        /// </summary>
        private const int MaxDirectoryUpdateCounter = 12;
        #endregion // Constants
        #region Events
        public event Action<L2GlobalWifiFunctionResult> RegisteringFinished;
        public event Action<L2GlobalWifiFunctionResult> UpdatingFinished;
        public event Action<L2GlobalWifiFunctionResult> UnregisteringFinished;
        public event Action<L2GlobalWifiFunctionResult> WisprLoggingOnFinished;
        public event Action<L2GlobalWifiFunctionResult> WisprLoggingOffFinished;
        #endregion // Events
        /// <summary>
        /// Holds the value of the current domain directory.
        /// </summary>
        private static readonly string currentDomainBaseDirectory;
        /// <summary>
        /// The delegate handler used for async invoking events.
        /// </summary>
        private readonly IL0DelegateHandler delegateHandler;
        /// <summary>
        /// The SDK handling object.
        /// </summary>
        private readonly SdkHandling sdkHandling;
        /// <summary>
        /// The logger used for logging.
        /// </summary>
        private readonly Logger logger;
        /// <summary>
        /// The thread for authorization checks and directory updates.
        /// </summary>
        private readonly Thread authorizationAndDirectoryUpdateThread;
        /// <summary>
        /// The event wait handle to the authorization update.
        /// </summary>
        private readonly EventWaitHandle authorizationUpdateWaitHandle;
        /// <summary>
        /// Counts down the update cycles left until the next directory update.
        /// </summary>
        private int directoryUpdateCounter;
        /// <summary>
        /// The ID of the register process.
        /// </summary>
        private readonly Guid registerId;
        /// <summary>
        /// Indicates wether the user is registered.
        /// </summary>
        private bool isRegistered;
        #region Public methods
        /// <summary>
        /// Determines whether this executable is allowed to use the Global Wifi API.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance is allowed; otherwise, <c>false</c>.
        /// </returns>
        public bool IsAllowed()
        {
            // This always allows use; no check is made.
            return true;
        }
        /// <summary>
        /// Determines whether the user is registered.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance is registered; otherwise, <c>false</c>.
        /// </returns>
        public bool IsRegistered()
        {
            // This returns the cached value. The value is refreshed by the completion callbacks
            // and by each background cycle.
            return this.isRegistered;
        }
        /// <summary>
        /// Registers the user with the specified user name and password.
        /// </summary>
        /// <param name="username">The <see cref="T:System.String" /> encoding the user name.</param>
        /// <param name="password">The <see cref="T:System.String" /> encoding the password.</param>
        public void Register(string username, string password)
        {
            // A failure thrown synchronously is reported through RegisteringFinished, the same
            // event used for asynchronous completion. Callers therefore handle a single path. On
            // success the event is raised later from OnRegisterAsyncCompleted.
            try
            {
                this.sdkHandling.RegisterAsync(username, password, this.registerId);
            }
            catch (Exception caughtException)
            {
                var result = this.ConvertExceptionToResult("Register", caughtException);
                this.delegateHandler.AsyncInvoke(this.RegisteringFinished, result);
            }
        }
        /// <summary>
        /// Updates the hotspot directory.
        /// </summary>
        /// <param name="delta">if set to <c>true</c> only changed records are updated. If set to <c>false</c> all records are updated</param>
        public void Update(bool delta)
        {
            // Synchronous failures go to UpdatingFinished. Successful starts are reported from
            // OnDirectoryUpdateCompleted.
            try
            {
                this.sdkHandling.DirectoryUpdateAsync(delta);
            }
            catch (Exception caughtException)
            {
                var result = this.ConvertExceptionToResult("Update", caughtException);
                this.delegateHandler.AsyncInvoke(this.UpdatingFinished, result);
            }
        }
        /// <summary>
        /// Deregisters the user.
        /// </summary>
        public void Unregister()
        {
            // Synchronous failures go to UnregisteringFinished. Successful starts are reported
            // from OnDeRegisterAsyncCompleted.
            try
            {
                this.sdkHandling.DeRegisterAsync();
            }
            catch (Exception caughtException)
            {
                var result = this.ConvertExceptionToResult("Unregister", caughtException);
                this.delegateHandler.AsyncInvoke(this.UnregisteringFinished, result);
            }
        }
        /// <summary>
        /// Determines whether this instance has an internet connection.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>
        /// <c>true</c> if this instance has an internet connection; otherwise, <c>false</c>.
        /// </returns>
        public bool HasInternetConnection(out L2GlobalWifiFunctionResult result)
        {
            try
            {
                var hasInternetConnection = this.sdkHandling.HasInternetConnection();
                result = L2GlobalWifiFunctionResult.Success;
                // The return value and the out result are independent. False together with
                // Success means offline, while false with any other result means the check
                // itself failed.
                return hasInternetConnection;
            }
            catch (Exception caughtException)
            {
                result = this.ConvertExceptionToResult("HasInternetConnection", caughtException);
                return false;
            }
        }
        /// <summary>
        /// Determines whether the specified SSID is known.
        /// </summary>
        /// <param name="ssid">The ssid.</param>
        /// <param name="result">The result.</param>
        /// <returns>
        /// <c>true</c> if the SSID is known; otherwise, <c>false</c>.
        /// </returns>
        public bool IsKnownSsid(string ssid, out L2GlobalWifiFunctionResult result)
        {
            try
            {
                // When the lookup fails, false is returned and the reason is given only in result.
                var isInDirectory = this.sdkHandling.IsInDirectory(ssid);
                result = L2GlobalWifiFunctionResult.Success;
                return isInDirectory;
            }
            catch (Exception caughtException)
            {
                result = this.ConvertExceptionToResult("IsKnownSsid", caughtException);
                return false;
            }
        }
        /// <summary>
        /// Logs on WISPr for the specified Hotspot.
        /// </summary>
        /// <param name="ssid">The ssid.</param>
        public void WisprLogOn(string ssid)
        {
            // Synchronous failures go to WisprLoggingOnFinished. Completions are reported from
            // OnWISPrConnectCompleted.
            try
            {
                this.sdkHandling.WISPrConnectAsync(ssid);
            }
            catch (Exception caughtException)
            {
                var result = this.ConvertExceptionToResult("WisprLogOn", caughtException);
                this.delegateHandler.AsyncInvoke(this.WisprLoggingOnFinished, result);
            }
        }
        /// <summary>
        /// This function can be called to cancel the pending function execution
        /// </summary>
        public void CancelWisprLogOn(string ssid)
        {
            // A failure to cancel is reported through WisprLoggingOnFinished, the same event as
            // the log-on itself.
            try
            {
                this.sdkHandling.WISPrConnectAsyncCancel(ssid);
            }
            catch (Exception caughtException)
            {
                var result = this.ConvertExceptionToResult("CancelWisprLogOn", caughtException);
                this.delegateHandler.AsyncInvoke(this.WisprLoggingOnFinished, result);
            }
        }
        /// <summary>
        /// Logs off WISPr for the current Hotspot.
        /// </summary>
        /// <param name="ssid">The ssid.</param>
        public void WisprLogOff(string ssid)
        {
            try
            {
                this.sdkHandling.WISPrDisconnectAsync(ssid);
            }
            catch (Exception caughtException)
            {
                var result = this.ConvertExceptionToResult("WisprLogOff", caughtException);
                this.delegateHandler.AsyncInvoke(this.WisprLoggingOffFinished, result);
            }
        }
        /// <summary>
        /// This function can be called to cancel the pending WISPr Log off execution
        /// </summary>
        public void CancelWisprLogOff(string ssid)
        {
            // A failure to cancel is reported through WisprLoggingOffFinished, the same event as
            // the log-off itself.
            try
            {
                this.sdkHandling.WISPrDisconnectAsyncCancel(ssid);
            }
            catch (Exception caughtException)
            {
                var result = this.ConvertExceptionToResult("CancelWisprLogOff", caughtException);
                this.delegateHandler.AsyncInvoke(this.WisprLoggingOffFinished, result);
            }
        }
        #endregion // Public methods
        #region Private methods
        /// <summary>
        /// Checks the internet connection and sets errorCode if false.
        /// </summary>
        /// <returns>The result.</returns>
        private L2GlobalWifiFunctionResult CheckInternetConnection(L2GlobalWifiFunctionResult input)
        {
            // The result from HasInternetConnection is not used. A failed connectivity check
            // returns false, so it also yields NoInternetConnectionAvailable.
            L2GlobalWifiFunctionResult result;
            var hasInternetConnection = this.HasInternetConnection(out result);
            if (hasInternetConnection)
            {
                return input;
            }
            // The input result is kept only while a connection is present.
            return L2GlobalWifiFunctionResult.NoInternetConnectionAvailable;
        }
        /// <summary>
        /// Converts the exception to result.
        /// </summary>
        /// <param name="functionName">The function name.</param>
        /// <param name="ex">The ex.</param>
        /// <returns></returns>
        private L2GlobalWifiFunctionResult ConvertExceptionToResult(string functionName, Exception ex)
        {
            // Only SDK exceptions map to specific results. A known SDK type is returned without
            // logging. Anything else, including an SDK subtype not listed here, is logged and
            // becomes Unknown.
            var expectedException = ex as CSL.LightweightConnectionClient.Exceptions.LightweightConnectionClientException;
            if (expectedException == null)
            {
                // A null exception gives Unknown without a log entry.
                // ConvertOperationResultToResult can pass a null Error here.
                if (ex != null)
                {
                    this.logger.Log(TraceLevel.Error, "{0}: {1}", functionName, ex.ToString());
                }
                // This catches ArgumentException and its subclasses, such as
                // ArgumentNullException, when raised outside the SDK.
                if (ex is ArgumentException)
                {
                    return L2GlobalWifiFunctionResult.Argument;
                }
                return L2GlobalWifiFunctionResult.Unknown;
            }
            // The first matching type wins. If one SDK exception type derives from another listed
            // here, its position in this chain decides the result.
            if (expectedException is AlreadyConnectedException)
            {
                return L2GlobalWifiFunctionResult.AlreadyConnected;
            }
            if (expectedException is AlreadyRegisteredException)
            {
                return L2GlobalWifiFunctionResult.AlreadyRegistered;
            }
            if (expectedException is ApplicationDeactivatedException)
            {
                return L2GlobalWifiFunctionResult.ApplicationDeactivated;
            }
            if (expectedException is DeviceNotAuthorizedException)
            {
                return L2GlobalWifiFunctionResult.DeviceNotAuthorized;
            }
            if (expectedException is HotspotDirectoryNotFoundException)
            {
                return L2GlobalWifiFunctionResult.HotspotDirectoryNotFound;
            }
            if (expectedException is InvalidContentException)
            {
                return L2GlobalWifiFunctionResult.InvalidContent;
            }
            if (expectedException is InvalidCredentialsException)
            {
                return L2GlobalWifiFunctionResult.InvalidCredentials;
            }
            if (expectedException is MaximumDevicesReachedException)
            {
                return L2GlobalWifiFunctionResult.MaximumDevicesReached;
            }
            if (expectedException is NoActiveSessionFoundException)
            {
                return L2GlobalWifiFunctionResult.NoActiveSessionFound;
            }
            if (expectedException is NoInternetConnectionAvailableException)
            {
                return L2GlobalWifiFunctionResult.NoInternetConnectionAvailable;
            }
            if (expectedException is NotRegisteredException)
            {
                return L2GlobalWifiFunctionResult.NotRegistered;
            }
            if (expectedException is OperationInProgressException)
            {
                return L2GlobalWifiFunctionResult.OperationInProgress;
            }
            if (expectedException is ServiceUnavailableException)
            {
                return L2GlobalWifiFunctionResult.ServiceUnavailable;
            }
            if (expectedException is SsidNotInHotspotDirectoryException)
            {
                return L2GlobalWifiFunctionResult.SsidNotInHotspotDirectory;
            }
            if (expectedException is UserNotAuthorizedException)
            {
                return L2GlobalWifiFunctionResult.UserNotAuthorized;
            }
            this.logger.Log(TraceLevel.Error, "{0}: {1}", functionName, ex.ToString());
            return L2GlobalWifiFunctionResult.Unknown;
        }
        /// <summary>
        /// Converts the operation result to result.
        /// </summary>
        /// <param name="functionName">The function name.</param>
        /// <param name="operationResult">The operation result.</param>
        /// <returns></returns>
        private L2GlobalWifiFunctionResult ConvertOperationResultToResult(string functionName, IAsyncOpResult operationResult)
        {
            try
            {
                // A null operation result stays Unknown.
                L2GlobalWifiFunctionResult result = L2GlobalWifiFunctionResult.Unknown;
                if (operationResult != null)
                {
                    if (operationResult.Result == AsyncJobStatus.Success)
                    {
                        result = L2GlobalWifiFunctionResult.Success;
                    }
                    else
                    {
                        result = this.ConvertExceptionToResult(functionName, operationResult.Error);
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                // Any failure while reading the operation result becomes Unknown rather than
                // escaping into the SDK callback.
                this.logger.Log(TraceLevel.Error, e);
                return L2GlobalWifiFunctionResult.Unknown;
            }
        }
        /// <summary>
        /// Called when authorization check is completed.
        /// </summary>
        /// <param name="operationResult">The operation result.</param>
        internal void OnAuthorizationCheckCompleted(IAsyncOpResult operationResult)
        {
            L2GlobalWifiFunctionResult result = ConvertOperationResultToResult("OnAuthorizationCheckCompleted", operationResult);
            if (result != L2GlobalWifiFunctionResult.Success)
            {
                this.logger.Log(TraceLevel.Info, "OnAuthorizationCheckCompleted: result={0}", result);
                // Every branch of this method sets the handle, so the update loop is released
                // whatever the result.
                this.authorizationUpdateWaitHandle.Set();
            }
            else
            {
                this.UpdateIsRegistered();
                if (this.isRegistered)
                {
                    this.logger.Log(TraceLevel.Info, "OnAuthorizationCheckCompleted: user is still registered/authorized");
                    this.authorizationUpdateWaitHandle.Set();
                }
                else
                {
                    // The check succeeded but the SDK no longer reports a registration. Listeners
                    // learn of this through UnregisteringFinished with Success, even though
                    // Unregister was never called.
                    this.delegateHandler.AsyncInvoke(this.UnregisteringFinished, L2GlobalWifiFunctionResult.Success);
                    this.authorizationUpdateWaitHandle.Set();
                }
            }
        }
        /// <summary>
        /// Called when de-registration is completed.
        /// </summary>
        /// <param name="operationResult">The operation result.</param>
        internal void OnDeRegisterAsyncCompleted(IAsyncOpResult operationResult)
        {
            L2GlobalWifiFunctionResult result = this.ConvertOperationResultToResult("OnDeRegisterAsyncCompleted", operationResult);
            this.UpdateIsRegistered();
            // The outcome depends on the SDK's registration state, not on the operation result.
            // Once deregistered, any error from the operation is dropped.
            if (!isRegistered)
            {
                // However the operation result was, we are now not registered anymore
                result = L2GlobalWifiFunctionResult.Success;
            }
            else
            {
                // Still registered, so the operation did not take effect. If the device is
                // offline, the reported result becomes NoInternetConnectionAvailable.
                result = this.CheckInternetConnection(result);
            }
            this.delegateHandler.AsyncInvoke(this.UnregisteringFinished, result);
        }
        /// <summary>
        /// Called when when directory update compledted.
        /// </summary>
        /// <param name="operationResult">The operation result.</param>
        internal void OnDirectoryUpdateCompleted(IAsyncOpResult operationResult)
        {
            L2GlobalWifiFunctionResult result = this.ConvertOperationResultToResult("OnDirectoryUpdateCompleted", operationResult);
            // This runs after a successful update too. When offline, even Success is replaced by
            // NoInternetConnectionAvailable.
            result = this.CheckInternetConnection(result);
            this.delegateHandler.AsyncInvoke(this.UpdatingFinished, result);
        }
        /// <summary>
        /// Called when registration asynchronously is completed.
        /// </summary>
        /// <param name="operationResult">The operation result.</param>
        internal void OnRegisterAsyncCompleted(IAsyncOpResult operationResult)
        {
            L2GlobalWifiFunctionResult result = this.ConvertOperationResultToResult("OnRegisterAsyncCompleted", operationResult);
            this.UpdateIsRegistered();
            // A registration in place counts as success even if the operation reported an error,
            // for example AlreadyRegistered.
            if (this.isRegistered)
            {
                // However the operation result was, we are now registered
                result = L2GlobalWifiFunctionResult.Success;
            }
            else
            {
                result = this.CheckInternetConnection(result);
            }
            this.delegateHandler.AsyncInvoke(this.RegisteringFinished, result);
        }
        /// <summary>
        /// Called when WISPr log on is completed.
        /// </summary>
        /// <param name="operationResult">The operation result.</param>
        internal void OnWISPrConnectCompleted(IAsyncOpResult operationResult)
        {
            L2GlobalWifiFunctionResult result = this.ConvertOperationResultToResult("OnWISPrConnectCompleted", operationResult);
            this.delegateHandler.AsyncInvoke(this.WisprLoggingOnFinished, result);
        }
        /// <summary>
        /// Called when WISPr log off is completed.
        /// </summary>
        /// <param name="operationResult">The operation result.</param>
        internal void OnWISPrDisconnectCompleted(IAsyncOpResult operationResult)
        {
            L2GlobalWifiFunctionResult result = this.ConvertOperationResultToResult("OnWISPrDisconnectCompleted", operationResult);
            this.delegateHandler.AsyncInvoke(this.WisprLoggingOffFinished, result);
        }
        /// <summary>
        /// Updates the is registered variable.
        /// </summary>
        private void UpdateIsRegistered()
        {
            try
            {
                bool newIsRegistered = this.sdkHandling.IsRegistered();
                this.isRegistered = newIsRegistered;
            }
            catch (Exception ex)
            {
                // The mapped result is discarded; the call is made only so the exception gets
                // logged. If the query fails, the user is treated as unregistered.
                this.ConvertExceptionToResult("UpdateIsRegistered", ex);
                this.isRegistered = false;
            }
        }
        /// <summary>
        /// Performs the authorization update.
        /// </summary>
        private void PerformAuthorizationUpdate()
        {
            try
            {
                // The registration state is refreshed before each check. Unregistered or offline
                // devices skip the SDK call.
                this.UpdateIsRegistered();
                if (!this.isRegistered)
                {
                    return;
                }
                L2GlobalWifiFunctionResult result;
                var hasInternetConnection = this.HasInternetConnection(out result);
                if (!hasInternetConnection)
                {
                    return;
                }
                try
                {
                    this.sdkHandling.AuthorizationCheckAsync();
                }
                catch (Exception caughtException)
                {
                    result = this.ConvertExceptionToResult("PerformAuthorizationUpdate", caughtException);
                    this.logger.Log(TraceLevel.Warning, "PerformAuthorizationUpdate: result={0}", result);
                }
            }
            catch (Exception supressedException)
            {
                this.logger.Log(TraceLevel.Error, supressedException);
            }
        }
        /// <summary>
        /// Performs the directory update.
        /// </summary>
        private void PerformDirectoryUpdate()
        {
            try
            {
                // This cycle only counts down. A directory update is skipped until the counter
                // reaches 0.
                if (directoryUpdateCounter > 0)
                {
                    this.directoryUpdateCounter--;
                    return;
                }

                UpdateIsRegistered();
                if (!this.isRegistered)
                {
                    return;
                }
                L2GlobalWifiFunctionResult result;
                var hasInternetConnection = this.HasInternetConnection(out result);
                if (!hasInternetConnection)
                {
                    return;
                }
                try
                {
                    // The periodic update fetches only changed records. A full update happens only
                    // through Update(false).
                    bool performDelta = true;
                    this.sdkHandling.DirectoryUpdateAsync(performDelta);
                    // The counter is set only after the update has started. If the call throws, or
                    // if the device is unregistered or offline, the counter stays 0 and the update
                    // is retried in the next cycle, about an hour later.
                    this.directoryUpdateCounter = (MaxDirectoryUpdateCounter - 1);
                }
                catch (Exception caughtException)
                {
                    result = this.ConvertExceptionToResult("PerformDirectoryUpdate", caughtException);
                    this.logger.Log(TraceLevel.Warning, "PerformDirectoryUpdate: result={0}", result);
                }
            }
            catch (Exception supressedException)
            {
                this.logger.Log(TraceLevel.Error, supressedException);
            }
        }
        /// <summary>
        /// Updates the authorization and directory.
        /// </summary>
        private void UpdatingAuthorizationAndDirectory()
        {
            // The loop never ends. It stops only with the process, because the thread is a
            // background thread.
            for (; true; )
            {
                this.logger.Log(TraceLevel.Info, "Performing authorization update ...");
                // The handle is manual-reset and stays signalled after a Set. It is reset before
                // the check starts so that a Set left from the previous cycle cannot end this wait
                // at once. Resetting after the check started could wipe out a fast completion and
                // force the full 60 s wait.
                this.authorizationUpdateWaitHandle.Reset();
                this.PerformAuthorizationUpdate();
                // When PerformAuthorizationUpdate returns early (not registered, offline, or the
                // call threw), no callback follows. In that case this waits the full
                // AuthorizationUpdateTimeout.
                this.authorizationUpdateWaitHandle.WaitOne(AuthorizationUpdateTimeout);
                this.logger.Log(TraceLevel.Info, "Authorization update finished!");
                this.logger.Log(TraceLevel.Info, "Performing directory update ...");
                this.PerformDirectoryUpdate();
                this.logger.Log(TraceLevel.Info, "Directory update finished!");
                Thread.Sleep(AuthorizationAndDirectoryUpdateTimeout);
            }
        }
        /// <summary>
        /// Called when [assembly resolve].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="System.ResolveEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                if (args == null || string.IsNullOrEmpty(args.Name))
                {
                    return null;
                }
                // This concatenation relies on BaseDirectory ending with a directory separator.
                var directory = currentDomainBaseDirectory;

                // The trailing comma limits the match to the exact assembly name in the full
                // display name, not to names that only start with it.
                if (args.Name.StartsWith("CSL.LightweightConnectionClient,"))
                {
                    directory += @"MisaliaGlobalWifi\CSL.LightweightConnectionClient.dll";
                    var result = Assembly.LoadFrom(directory);
                    return result;
                }

                // Returning null for other assemblies leaves their resolution to other handlers or
                // the default failure.
                return null;
            }
            catch
            {
                // A load failure is reported as unresolved rather than thrown from the resolve
                // event.
                return null;
            }
        }

        #endregion // Private methods
        #region ctor
        /// <summary>
        /// Initializes static members of the <see cref="GlobalWifi"/> class.
        /// </summary>
        static GlobalWifi()
        {
            var domain = AppDomain.CurrentDomain;
            // The static constructor runs before the first instance is built. This means the
            // handler is in place before SdkHandling first needs the SDK assembly.
            domain.AssemblyResolve += OnAssemblyResolve;
            currentDomainBaseDirectory = domain.BaseDirectory;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalWifi"/> class.
        /// </summary>
        /// <param name="delegateHandler">The <see cref="Galrotro.Base.Contracts.IL0DelegateHandler"/></param>
        /// <param name="productData">The productData.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if<list type="bullet">
        /// <item>
        /// productData == null;
        /// </item>
        /// <item>
        /// delegateHandler == null;
        /// </item>
        /// </list></exception>
        public GlobalWifi(IL0DelegateHandler delegateHandler, IProductData productData)
        {
            if (delegateHandler == null)
            {
                throw new ArgumentNullException("delegateHandler");
            }
            if (productData == null)
            {
                throw new ArgumentNullException("productData");
            }
            this.delegateHandler = delegateHandler;
            
            var applicationDirectory = Path.Combine(DirectoryHandler.ApplicationDataDirectory, "GlobalWifi");
            this.sdkHandling = new SdkHandling(this, applicationDirectory);
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GlobalWifi, "GLWIFI");
            // The registration state is read once at construction, before the background thread
            // first refreshes it.
            this.UpdateIsRegistered();
            // Zero makes the first cycle run a directory update right away.
            this.directoryUpdateCounter = 0;
            // It is created unsignalled and manual-reset. The loop resets it at the start of each
            // cycle.
            this.authorizationUpdateWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
            this.authorizationAndDirectoryUpdateThread = new Thread(this.UpdatingAuthorizationAndDirectory);
            // A background thread does not keep the process alive, so the endless loop does not
            // block shutdown.
            this.authorizationAndDirectoryUpdateThread.IsBackground = true;
            this.authorizationAndDirectoryUpdateThread.Name = "UPDATE";
            try
            {
                // MobileConnectId must be in a form the Guid constructor accepts. Otherwise
                // Guid.Empty is used as the register ID and the error is only logged.
                this.registerId = new Guid(productData.MobileConnectId);
            }
            catch (Exception supressedException)
            {
                this.logger.Log(TraceLevel.Error, supressedException);
                this.registerId = Guid.Empty;
            }
            // The thread starts last so that all fields it uses are assigned before it runs.
            this.authorizationAndDirectoryUpdateThread.Start();
        }
        #endregion // ctor
    }
}
