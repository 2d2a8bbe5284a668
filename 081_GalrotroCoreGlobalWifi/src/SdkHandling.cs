/*
 * Wraps a connection client created over a directory path so that every call and callback is
 * logged. Each internal method checks its arguments, logs the call, forwards it to the client, and
 * on any exception logs it through LogException and rethrows it unchanged. The constructor
 * subscribes twelve handlers to the client. The six completion handlers log a description of the
 * result and then hand it to the parent, while the six progress handlers only log. Because the
 * client is created and wired inside the constructor, callbacks start reaching the parent as soon
 * as the object exists.
 */
using System;
using System.Diagnostics;

using CSL.LightweightConnectionClient;
using Galrotro.LogEngine;

namespace Galrotro.Core.GlobalWifi {
    internal class SdkHandling {

        /// <summary>
        /// Markers used in log descriptions. For AsyncState and AsyncWaitHandle only presence is
        /// logged, never content, so these two strings stand in for the values.
        /// </summary>
        private const string NullString = "NULL";
        private const string NotNullString = "NOT NULL";

        /// <summary>
        /// Receives every completion result after it is logged. Progress events are not forwarded
        /// to it.
        /// </summary>
        private readonly GlobalWifi parent;

        /// <summary>
        /// Created and subscribed in the constructor and owned by this instance. Every outgoing
        /// call goes through it.
        /// </summary>
        private readonly ILightweightConnectionClient connectionClient;
        private readonly Logger logger;


        /// <summary>
        /// Reads the client's IsRegistered property and returns it. The value is logged before it
        /// is returned, and a failure while reading it is logged and rethrown.
        /// </summary>
        internal bool IsRegistered() {
            try {
                logger.Log(TraceLevel.Info, "IsRegistered");
                var isRegistered = connectionClient.IsRegistered;
                logger.Log(TraceLevel.Info, "IsRegistered: result={0}", new object[]{isRegistered});
                return (isRegistered);
            } catch (Exception ex) {
                LogException(ex);
                throw;
            }
        }


        /// <summary>
        /// Starts the client operation and returns. Any outcome the client reports arrives through
        /// OnAuthorizationCheckCompleted, not through a return value.
        /// </summary>
        internal void AuthorizationCheckAsync() {
            try {
                logger.Log(TraceLevel.Info, "AuthorizationCheckAsync");
                connectionClient.AuthorizationCheckAsync();
            } catch (Exception ex) {
                LogException(ex);
                throw;
            }
        }

        internal void DeRegisterAsync() {
            try {
                logger.Log(TraceLevel.Info, "DeRegisterAsync");
                connectionClient.DeRegisterAsync();
            } catch (Exception ex) {
                LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Passes deltaUpdate to the client as given and logs it first, so the log shows which kind
        /// of update was requested.
        /// </summary>
        internal void DirectoryUpdateAsync(bool deltaUpdate) {
            try {
                logger.Log(TraceLevel.Info, "DirectoryUpdateAsync: deltaUpdate={0}", new object[]{deltaUpdate});
                connectionClient.DirectoryUpdateAsync(deltaUpdate);
            } catch (Exception ex) {
                LogException(ex);
                throw;
            }
        }

        internal bool HasInternetConnection() {
            try {
                logger.Log(TraceLevel.Info, "HasInternetConnection");
                var hasInternetConnection = connectionClient.HasInternetConnection();
                logger.Log(TraceLevel.Info, "HasInternetConnection: result={0}", new object[]{hasInternetConnection});
                return (hasInternetConnection);
            } catch (Exception ex) {
                LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// The ArgumentException thrown for a null or empty ssid is raised inside the try block. It
        /// is therefore logged by the catch below before it reaches the caller, like a failure from
        /// the client.
        /// </summary>
        internal bool IsInDirectory(string ssid) {
            try {
                if (string.IsNullOrEmpty(ssid)) {
                    throw new ArgumentException("ssid is null or empty");
                }

                logger.Log(TraceLevel.Info, "IsInDirectory: ssid={0}", new object[]{ssid});
                var isInDirectory = connectionClient.IsInDirectory(ssid);
                logger.Log(TraceLevel.Info, "IsInDirectory: result={0}", new object[]{isInDirectory});
                return (isInDirectory);
            } catch (Exception ex) {
                LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// All three arguments are checked before anything is logged or sent, so an invalid call
        /// never reaches the client. The password is checked but never written to the log; only
        /// userName and deviceId are.
        /// </summary>
        internal void RegisterAsync(string userName, string password, Guid deviceId) {
            try {
                if (string.IsNullOrEmpty(userName)) {
                    throw new ArgumentException("userName is null or empty");
                }

                if (string.IsNullOrEmpty(password)) {
                    throw new ArgumentException("password is null or empty");
                }

                // Guid.Empty is the all-zero Guid, and it is refused here. Any other value is
                // accepted.
                if (deviceId == Guid.Empty) {
                    throw new ArgumentException("deviceId is empty");
                }

                logger.Log(TraceLevel.Info, "RegisterAsync: userName={0}; deviceId={1}", new object[]{userName, deviceId});
                connectionClient.RegisterAsync(userName, password, deviceId);
            } catch (Exception ex) {
                LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// The four WISPr methods share one shape: they reject a null or empty ssid, log it, and
        /// forward it to the matching client call.
        /// </summary>
        internal void WISPrConnectAsync(string ssid) {
            try {
                if (string.IsNullOrEmpty(ssid)) {
                    throw new ArgumentException("ssid is null or empty");
                }

                logger.Log(TraceLevel.Info, "WISPrConnectAsync: ssid={0}", new object[]{ssid});
                connectionClient.WISPrConnectAsync(ssid);
            } catch (Exception ex) {
                LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Passes the same ssid to the client's cancel call. Which operation is cancelled depends
        /// on the client.
        /// </summary>
        internal void WISPrConnectAsyncCancel(string ssid) {
            try {
                if (string.IsNullOrEmpty(ssid)) {
                    throw new ArgumentException("ssid is null or empty");
                }

                logger.Log(TraceLevel.Info, "WISPrConnectAsyncCancel: ssid={0}", new object[]{ssid});
                connectionClient.WISPrConnectAsyncCancel(ssid);
            } catch (Exception ex) {
                LogException(ex);
                throw;
            }
        }

        internal void WISPrDisconnectAsync(string ssid) {
            try {
                if (string.IsNullOrEmpty(ssid)) {
                    throw new ArgumentException("ssid is null or empty");
                }

                logger.Log(TraceLevel.Info, "WISPrDisconnectAsync: ssid={0}", new object[]{ssid});
                connectionClient.WISPrDisconnectAsync(ssid);
            } catch (Exception ex) {
                LogException(ex);
                throw;
            }
        }

        internal void WISPrDisconnectAsyncCancel(string ssid) {
            try {
                if (string.IsNullOrEmpty(ssid)) {
                    throw new ArgumentException("ssid is null or empty");
                }

                logger.Log(TraceLevel.Info, "WISPrDisconnectAsyncCancel: ssid={0}", new object[]{ssid});
                connectionClient.WISPrDisconnectAsyncCancel(ssid);
            } catch (Exception ex) {
                LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns only the Message of the exception, so the type and stack trace are dropped. A
        /// null exception gives "NULL"; for example, a result with no Error is logged as
        /// Error=NULL.
        /// </summary>
        private string ConvertExceptionToString(Exception ex) {
            if (ex == null) {
                return NullString;
            }

            return ex.Message;
        }

        /// <summary>
        /// Builds a one-line description of a completion result. Each property is read in its own
        /// try block, so if one getter throws, its exception text replaces that field and the other
        /// fields are still logged. A null result logs "operationResult=NULL" and stops there.
        /// Example: no AsyncState, a wait handle, no error, completed, and a Result whose text is
        /// True gives "[AsyncState=NULL;AsyncWaitHandle=NOT
        /// NULL;Error=NULL;IsCompleted=true;Result=True]".
        /// </summary>
        private void LogOnCompleted(string functionName, IAsyncOpResult operationResult) {
            if (operationResult == null) {
                logger.Log(TraceLevel.Info, "{0}: operationResult=NULL", new object[]{functionName});
                return;
            }

            var asyncState = NullString;
            try {
                var value = operationResult.AsyncState;
                if (value != null) {
                    asyncState = NotNullString;
                }
            } catch(Exception ex) {
                asyncState = ex.ToString();
            }

            var asyncWaitHandle = NullString;
            try {
                var value = operationResult.AsyncWaitHandle;
                if (value != null) {
                    asyncWaitHandle = NotNullString;
                }
            } catch(Exception ex) {
                asyncWaitHandle = ex.ToString();
            }

            string error;
            try {
                error = ConvertExceptionToString(operationResult.Error);
            }catch(Exception ex) {
                error = ex.ToString();
            }

            // Starts as "false", and only a true IsCompleted turns it into "true". If reading the
            // property throws, the exception text replaces it.
            var isCompleted = "false";
            try {
                if (operationResult.IsCompleted) {
                    isCompleted = "true";
                }
            }catch(Exception ex) {
                isCompleted = ex.ToString();
            }

            string result;
            try {
                // If Result is null, calling ToString throws. The catch then logs that exception's
                // text in place of a value.
                result = operationResult.Result.ToString();
            } catch(Exception ex) {
                result = ex.ToString();
            }

            var description = string.Format("[AsyncState={0};AsyncWaitHandle={1};Error={2};IsCompleted={3};Result={4}]", asyncState, asyncWaitHandle, error, isCompleted, result);
            logger.Log(TraceLevel.Info, "{0}: operationResult={1}", new object[]{functionName, description});
        }

        /// <summary>
        /// Uses the same per-field isolation for progress events, but here UserState is logged
        /// through its ToString text rather than as a presence marker. Example: 40 percent with no
        /// user state gives "[ProgressPercentage=40;UserState=NULL]".
        /// </summary>
        private void LogOnProgressChanged(string functionName, System.ComponentModel.ProgressChangedEventArgs args) {
            if (args == null) {
                logger.Log(TraceLevel.Info, "{0}: args=NULL", new object[]{functionName});
                return;
            }

            string progress;
            try {
                progress = args.ProgressPercentage.ToString();
            } catch(Exception ex) {
                progress = ex.ToString();
            }

            var state = NullString;
            try {
                var value = args.UserState;
                if (value != null) {
                    state = value.ToString();
                }
            } catch(Exception ex) {
                state = ex.ToString();
            }

            var description = string.Format("[ProgressPercentage={0};UserState={1}]", progress, state);
            logger.Log(TraceLevel.Info, "{0}: args={1}", new object[]{functionName, description});
        }


        /// <summary>
        /// The result is logged before the parent sees it, so the log entry precedes whatever the
        /// parent does with it. The same order holds for the other five completion handlers.
        /// </summary>
        private void OnAuthorizationCheckCompleted(IAsyncOpResult operationResult) {
            LogOnCompleted("AuthorizationCheckCompleted", operationResult);
            parent.OnAuthorizationCheckCompleted(operationResult);
        }

        /// <summary>
        /// Logging is the only effect here, since progress goes no further than this class.
        /// </summary>
        private void OnAuthorizationCheckProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs args) {
            LogOnProgressChanged("AuthorizationCheckProgressChanged", args);
        }

        private void OnDeRegisterAsyncCompleted(IAsyncOpResult operationResult) {
            LogOnCompleted("DeRegisterAsyncCompleted", operationResult);
            parent.OnDeRegisterAsyncCompleted(operationResult);
        }

        private void OnDeRegisterAsyncProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs args) {
            LogOnProgressChanged("DeRegisterAsyncProgressChanged", args);
        }

        private void OnDirectoryUpdateCompleted(IAsyncOpResult operationResult) {
            LogOnCompleted("DirectoryUpdateCompleted", operationResult);
            parent.OnDirectoryUpdateCompleted(operationResult);
        }

        private void OnDirectoryUpdateProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs args) {
            LogOnProgressChanged("DirectoryUpdateProgressChanged", args);
        }

        private void OnRegisterAsyncCompleted(IAsyncOpResult operationResult) {
            LogOnCompleted("RegisterAsyncCompleted", operationResult);
            parent.OnRegisterAsyncCompleted(operationResult);
        }

        private void OnRegisterAsyncProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs args) {
            LogOnProgressChanged("RegisterAsyncProgressChanged", args);
        }

        private void OnWISPrConnectCompleted(IAsyncOpResult operationResult) {
            LogOnCompleted("WISPrConnectCompleted", operationResult);
            parent.OnWISPrConnectCompleted(operationResult);
        }

        private void OnWISPrConnectProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs args) {
            LogOnProgressChanged("WISPrConnectProgressChanged", args);
        }

        private void OnWISPrDisconnectCompleted(IAsyncOpResult operationResult) {
            LogOnCompleted("WISPrDisconnectCompleted", operationResult);
            parent.OnWISPrDisconnectCompleted(operationResult);
        }

        private void OnWISPrDisconnectProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs args) {
            LogOnProgressChanged("WISPrDisconnectProgressChanged", args);
        }

        /// <summary>
        /// An OperationInProgressException is reduced to a short marker line without its details.
        /// Every other exception is passed whole to the logger. Either way the caller's rethrow
        /// still propagates the original exception.
        /// </summary>
        private void LogException(Exception ex) {
            if (ex is CSL.LightweightConnectionClient.Exceptions.OperationInProgressException) {
                logger.Log(TraceLevel.Info, "OperationInProgress");
            } else {
                logger.Log(TraceLevel.Info, ex);
            }
        }


        /// <summary>
        /// Only null is rejected for either argument; an empty directory string passes these checks
        /// and goes straight to the client.
        /// </summary>
        internal SdkHandling(GlobalWifi parent, string globalWifiDirectory) {
            if (parent == null) {
                throw new ArgumentNullException("parent");
            }

            if (globalWifiDirectory == null) {
                throw new ArgumentNullException("globalWifiDirectory");
            }

            this.parent = parent;
            connectionClient = new LightweightConnectionClient(globalWifiDirectory);

            // The logger is assigned before the events are subscribed. Every handler logs through
            // it, so it must be set before any callback can run.
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Global, "GWFTRACE");

            // Each Completed event is paired with its ProgressChanged event. A new operation needs
            // both handlers added here to be logged and reported to the parent.
            connectionClient.AuthorizationCheckCompleted += OnAuthorizationCheckCompleted;
            connectionClient.AuthorizationCheckProgressChanged += OnAuthorizationCheckProgressChanged;
            connectionClient.DeRegisterAsyncCompleted += OnDeRegisterAsyncCompleted;
            connectionClient.DeRegisterAsyncProgressChanged += OnDeRegisterAsyncProgressChanged;
            connectionClient.DirectoryUpdateCompleted += OnDirectoryUpdateCompleted;
            connectionClient.DirectoryUpdateProgressChanged += OnDirectoryUpdateProgressChanged;
            connectionClient.RegisterAsyncCompleted += OnRegisterAsyncCompleted;
            connectionClient.RegisterAsyncProgressChanged += OnRegisterAsyncProgressChanged;
            connectionClient.WISPrConnectCompleted += OnWISPrConnectCompleted;
            connectionClient.WISPrConnectProgressChanged += OnWISPrConnectProgressChanged;
            connectionClient.WISPrDisconnectCompleted += OnWISPrDisconnectCompleted;
            connectionClient.WISPrDisconnectProgressChanged += OnWISPrDisconnectProgressChanged;
        }
    }
}
