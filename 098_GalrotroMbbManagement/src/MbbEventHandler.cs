using System;
using System.Runtime.InteropServices;
using MbnApi;
using System.Net.NetworkInformation;
using System.Diagnostics;

namespace Galrotro.MbbManagement
{
    #region Event Handling
    
    /// <summary>
    /// MBB event wrapper class, registering for all Mbnlib COM objects events, and relaying these to .NET events 
    /// </summary>
    internal class MbbEventHandler : IMbnInterfaceManagerEvents, IMbnInterfaceEvents , IMbnConnectionEvents , IMbnConnectionManagerEvents , 
            IMbnConnectionProfileManagerEvents , IMbnSignalEvents , IMbnPinEvents , IMbnPinManagerEvents , IMbnRadioEvents , IMbnSmsEvents , 
            IMbnRegistrationEvents , IMbnVendorSpecificEvents , IDisposable
    {
        // internal members...
        internal delegate void MbnInterfaceEventHandler(Object sender, MbnInterfaceEventArgs args);
        internal delegate void MbnConnectionEventHandler(Object sender, MbnConnectionEventArgs args);
        internal delegate void MbnPINEventHandler(Object sender, MbnPinEventArgs args);
        internal delegate void MbnPINManagerEventHandler(Object sender, MbnPinManagerEventArgs args);
        internal delegate void MbnConnectionProfileEventHandler(Object sender, MbnConnectionProfileEventArgs args);
        internal delegate void MbnRegistrationEventHandler(Object sender, MbnRegistrationEventArgs args);
        internal delegate void MbnSignalEventHandler(Object sender, MbnSignalEventArgs args);
        internal delegate void MbnRadioEventHandler(Object sender, MbnRadioEventArgs args);
        internal delegate void MbnSmsEventHandler(Object sender, MbnSmsEventArgs args);        
        internal delegate void MbnVendorSpecificEventHandler(Object sender, MbnVendorSpecificEventArgs args);
        
        // Private members...
        private IConnectionPointContainer m_InterfaceManagerCPC = null;
        private IConnectionPointContainer m_ConnectionManagerCPC = null;
        private IConnectionPointContainer m_ConnectionProfileManagerCPC = null;
        /// <summary>
        /// Each cookie holds the Advise result for one event interface, and 0 means not registered.
        /// These are paired with GUIDs by index in OnInit and OnDeinit.
        /// </summary>
        private uint cookie_intf = 0;
        private uint cookie_intfM = 0;
        private uint cookie_reg = 0;
        private uint cookie_pin = 0;
        private uint cookie_pinM = 0;
        private uint cookie_radio = 0;
        private uint cookie_conn = 0;
        private uint cookie_connM = 0;
        private uint cookie_connProfM = 0;
        private uint cookie_sign = 0;
        private uint cookie_vendor = 0;
        private uint cookie_sms = 0;
        /// <summary>
        /// Each event uses an explicit backing delegate so that the Fire methods can invoke it
        /// directly. A field that is null means no subscribers and skips the call.
        /// </summary>
        private MbnInterfaceEventHandler iEvent = null;
        internal event MbnInterfaceEventHandler MbnInterfaceEvent
        {
            // Synchronized locks on the instance, so adding or removing a handler is serialized
            // with the other accessors of this object. The Fire methods do not take this lock when
            // they read the field.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { iEvent += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { iEvent -= value; }
        }

        private MbnConnectionEventHandler cEvent = null;
        internal event MbnConnectionEventHandler MbnConnectionEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { cEvent += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { cEvent -= value; }
        }

        private MbnPINEventHandler pinEvent = null;
        internal event MbnPINEventHandler MbnPINEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { pinEvent += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { pinEvent -= value; }
        }
        private MbnPINManagerEventHandler pinManagerEvent = null;
        internal event MbnPINManagerEventHandler MbnPINManagerEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { pinManagerEvent += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { pinManagerEvent -= value; }
        }
        private MbnConnectionProfileEventHandler cpEvent = null;
        internal event MbnConnectionProfileEventHandler MbnConnectionProfileEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { cpEvent += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { cpEvent -= value; }
        }

        private MbnRegistrationEventHandler regEvent = null;
        internal event MbnRegistrationEventHandler MbnRegistrationEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { regEvent += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { regEvent -= value; }
        }

        private MbnSignalEventHandler signEvent = null;
        internal event MbnSignalEventHandler MbnSignalEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { signEvent += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { signEvent -= value; }
        }

        private MbnRadioEventHandler radioEvent = null;
        internal event MbnRadioEventHandler MbnRadioEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { radioEvent += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { radioEvent -= value; }
        }

        private MbnSmsEventHandler smsEvent = null;

        internal event MbnSmsEventHandler MbnSmsEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { smsEvent += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { smsEvent -= value; }
        }

        private MbnVendorSpecificEventHandler vendorSpecificEvent = null;

        internal event MbnVendorSpecificEventHandler MbnVendorSpecificEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { vendorSpecificEvent += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { vendorSpecificEvent -= value; }
        }
        

        /// <summary>
        /// MBB event wrapper class, registering for all Mbnlib COM objects events, and relaying these to .NET events 
        /// </summary>
        /// <param name="interfaceManagerCpc">Interface object connection point</param>
        /// <param name="connectionManagerCpc">Connection Manager (API/Mbnlib >V1.0.0.17_BD) connection point</param>
        /// <param name="connectionProfileManagerCpc">Connection Profile Manager (API/Mbnlib >V1.0.0.17_BD) connection point</param>
        public MbbEventHandler(IConnectionPointContainer interfaceManagerCpc, IConnectionPointContainer connectionManagerCpc, IConnectionPointContainer connectionProfileManagerCpc)
        {
            // The containers are stored before OnInit runs because registration looks them up
            // immediately. Any of them being null makes its group's registrations fail, and those
            // failures are logged.
            m_InterfaceManagerCPC = interfaceManagerCpc;
            m_ConnectionManagerCPC = connectionManagerCpc;
            m_ConnectionProfileManagerCPC = connectionProfileManagerCpc;

            // Registration happens inside the constructor, so COM can call back into this object
            // before the caller has attached any handlers. Events arriving in that window are
            // logged but reach no subscriber.
            OnInit();
        }

        #region IMbnInterfaceManagerEvents Members
        /// <summary>
        /// Called when a new interface arrives.
        /// Callers must deregister during the handling of OnInterfaceRemoval.
        /// </summary>
        /// <param name="newInterface">A pointer to the interface that was added.</param>
        public void OnInterfaceArrival(IMbnInterface newInterface) {
            MbnInterfaceEventArgs args = new MbnInterfaceEventArgs(MbnInterfaceEventType.OnInterfaceArrival, newInterface);
            FireInterfaceEvent(args);
        }
        /// <summary>
        /// Called when an existing interface is removed.</summary>
        /// <param name="oldInterface">A pointer to the interface that was removed</param>
        public void OnInterfaceRemoval(IMbnInterface oldInterface) {
            MbnInterfaceEventArgs args = new MbnInterfaceEventArgs(MbnInterfaceEventType.OnInterfaceRemoval, oldInterface);
            FireInterfaceEvent(args);
         }

        public void OnEmergencyModeChange(IMbnInterface newInterface)
        {
            MbnInterfaceEventArgs args = new MbnInterfaceEventArgs(MbnInterfaceEventType.OnEmergencyModeChange, newInterface);
            FireInterfaceEvent(args);
        }

        /// <summary>
        /// Called when the interface's HomeProvider becomes available.  
        /// This indicates that the interface has completed network registration. 
        /// This does not necessarily mean that the interface is attached to the network.
        /// </summary>
        /// <param name="newInterface">A pointer to the interface whose Home Provider is now available</param>
        public void OnHomeProviderAvailable(IMbnInterface newInterface){
            MbnInterfaceEventArgs args = new MbnInterfaceEventArgs(MbnInterfaceEventType.OnHomeProviderAvailable, newInterface);
            FireInterfaceEvent(args);
        }
        /// <summary>
        /// Provides the caller with an event when the interface capabilities become available.
        /// </summary>
        /// <param name="newInterface">A pointer to an interface whose capability is available now</param>
        public void OnInterfaceCapabilityAvailable(IMbnInterface newInterface){
            MbnInterfaceEventArgs args = new MbnInterfaceEventArgs(MbnInterfaceEventType.OnInterfaceCapabilityAvailable, newInterface);
            FireInterfaceEvent(args);
        }
        /// <summary>
        /// Provides the caller with an event when the interface preferred provider list changes.
        /// </summary>
        /// <param name="newInterface">A pointer to an interface whose preferred provider changed</param>
        public void OnPreferredProvidersChange(IMbnInterface newInterface){
            MbnInterfaceEventArgs args = new MbnInterfaceEventArgs(MbnInterfaceEventType.OnPreferredProvidersChange, newInterface);
            FireInterfaceEvent(args);
        }
        /// <summary>
        /// Called when an interface undergoes a change in topology. </br>
        /// This change can be due to one of the events specified by TopologyEventCause.
        /// </summary>
        /// <param name="newInterface">A pointer to an interface whose ready info status changed. </param>
        public void OnReadyStateChange(IMbnInterface newInterface){
            MbnInterfaceEventArgs args = new MbnInterfaceEventArgs(MbnInterfaceEventType.OnReadyStateChange, newInterface);
            FireInterfaceEvent(args);
        }
        /// <summary>
        /// Indicates the completion of a scan network request.
        /// </summary>
        /// <param name="newInterface">A pointer to the interface</param>
        /// <param name="requestID">The request ID returned to the caller by the call that submitted the request.</param>
        /// <param name="status"> The result of the operation</param>
        public void OnScanNetworkComplete(IMbnInterface newInterface, 
            uint requestID,
            int status) {
            // Completion callbacks wrap requestID and status together so that subscribers can
            // match the result to the call that started it.
            var interface_args = new MbnInterfaceEventArgs(MbnInterfaceEventType.OnScanNetworkComplete, newInterface, new MbbEventExArgs(requestID, status));
            FireInterfaceEvent(interface_args);
        }

        /// <summary>
        /// Sets the completion of a set preferred providers request.
        /// This event includes those changes that are triggered by telephone handset user interface.
        /// </summary>
        /// <param name="newInterface">A pointer to the interface</param>
        /// <param name="requestID">The request ID returned to the caller by the call that submitted the request.</param>
        /// <param name="status">The result of the operation.</param>
        public void OnSetPreferredProvidersComplete(IMbnInterface newInterface, 
            uint requestID,
            int status) {
            var interface_args = new MbnInterfaceEventArgs(MbnInterfaceEventType.OnSetPreferredProvidersComplete, newInterface, new MbbEventExArgs(requestID, status));
            FireInterfaceEvent(interface_args);
        }

        /// <summary>
        /// Called when any property that is part of the subscriber context changes.
        /// This allows the caller to take action on the new subscriber context. 
        /// The caller should re-fetch the subscriber context to get the latest information. 
        /// </summary>
        /// <param name="newInterface">A pointer to an interface whose subscriber context info changed.</param>
        public void OnSubscriberInformationChange(IMbnInterface newInterface){
            MbnInterfaceEventArgs args = new MbnInterfaceEventArgs(MbnInterfaceEventType.OnSubscriberInformationChange, newInterface);
            FireInterfaceEvent(args);
        }
        #endregion

        #region IMbnConnectionEvents Members
        /// <summary>
        /// Indicates the completion of a Connect request.
        /// </summary>
        /// <param name="newConnection">A pointer to the connection</param>
        /// <param name="requestID">The request ID returned to the caller by the call that submitted the request.</param>
        /// <param name="status"> The result of the operation.</param>
        public void OnConnectComplete(IMbnConnection newConnection, uint requestID, int status) {
            // The explicit cast to IMbbEventExArgs selects the constructor overload that takes
            // extended args.
            var conn_args = new MbnConnectionEventArgs(MbnConnectionEventType.OnConnectionComplete, newConnection, new MbbEventExArgs(requestID, status));
            FireConnectionEvent(conn_args);
        }
        /// <summary>
        /// Provides the caller with an event when a connection changes connection state
        /// </summary>
        /// <param name="newConnection">A pointer to the connection for which data state has changed</param>
        public void OnConnectStateChange(IMbnConnection newConnection){
            var conn_args = new MbnConnectionEventArgs(MbnConnectionEventType.OnConnectionStateChanged, newConnection);
            FireConnectionEvent(conn_args);
        }
        /// <summary>
        /// Indicates the completion of a HomeDisconnect request.
        /// </summary>
        /// <param name="newConnection">A pointer to the connection</param>
        /// <param name="requestID">The request ID returned to the caller by the call that submitted the request.</param>
        /// <param name="status"> The result of the operation</param>
        public void OnDisconnectComplete(IMbnConnection newConnection, uint requestID, int status){
            var conn_args = new MbnConnectionEventArgs(MbnConnectionEventType.OnDisconnectComplete, newConnection, new MbbEventExArgs(requestID, status));
            FireConnectionEvent(conn_args);
        }
        /// <summary>
        /// Sends an invitation to the caller to poll for the voice call state. 
        /// This event signifies a change in one of the parameters specified in MBN_VOICE_CALL_INFO
        /// </summary>
        /// <param name="newConnection">A pointer to the connection for which the voice call state changed</param>
        public void OnVoiceCallStateChange(IMbnConnection newConnection) {
            var conn_args = new MbnConnectionEventArgs(MbnConnectionEventType.OnVoiceCallStateChange, newConnection);
            FireConnectionEvent(conn_args);
        }
        #endregion

        #region IMbnConnectionManagerEvents Members
        /// <summary>
        /// Called when a new connection is found.
        /// Callers must deregister during the handling of OnConnectionRemoval.
        /// </summary>
        /// <param name="newConnection">A pointer to the connection that was added.</param>
        public void OnConnectionArrival(IMbnConnection newConnection){
            var manager_args = new MbnConnectionEventArgs(MbnConnectionEventType.OnConnectionArrival, newConnection);
            FireConnectionEvent(manager_args);
        }
        /// <summary>
        /// Called when an existing connection is removed. </br>
        /// This occurs when the corresponding interface is removed. 
        /// </summary>
        /// <param name="oldConnection">A pointer to the interface that was removed</param>

        public void OnConnectionRemoval(IMbnConnection oldConnection){
            var manager_args = new MbnConnectionEventArgs(MbnConnectionEventType.OnConnectionRemoval, oldConnection);
            FireConnectionEvent(manager_args);
        }
        #endregion

        #region IMbnConnectionProfileManagerEvents Members
        /// <summary>
        /// Called when a new profile is added to the SIM card. Only caller that triggers the call back has the new profile cached.
        /// Others must retrieve the profile as needed through Mbnlib.
        /// </summary>
        /// <param name="newConnectionProfile">A pointer to the profile that was added</param>

        public void OnConnectionProfileArrival(IMbnConnectionProfile newConnectionProfile){
            var profile_args = new MbnConnectionProfileEventArgs(MbnConnectionProfileEventType.OnConnectionProfileArrival, newConnectionProfile);
            FireConnectionProfileEvent(profile_args);
        }

        /// <summary>
        /// Called when an profile is removed from the SIM card. Only caller that triggers the call back has the old profile cached.
        /// </summary>
        /// <param name="oldConnectionProfile">A pointer to the SIM context that was removed</param>

        public void OnConnectionProfileRemoval(IMbnConnectionProfile oldConnectionProfile){
            var profile_args = new MbnConnectionProfileEventArgs(MbnConnectionProfileEventType.OnConnectionProfileRemoval, oldConnectionProfile);
            FireConnectionProfileEvent(profile_args);
        }
        #endregion

        #region IMbnSignalEvents Members
        /// <summary>
        /// Provides the caller with an event when the signal state changes.
        /// </summary>
        /// <param name="newInterface">A pointer to the interface whose signal state has changed</param>
        public void OnSignalStateChange(IMbnSignal newInterface){
            // The IMbnSignal sink object is cast to IMbnInterface. The event args therefore carry
            // the interface view of the same COM object.
            var sign_args = new MbnSignalEventArgs(MbnSignalEventType.OnSignalStateChanged, (IMbnInterface)newInterface);
            FireSignalEvent(sign_args);
        }
        #endregion

        #region IMbnPinEvents Members

        /// <summary>
        /// Indicates the completion of a change PIN request.
        /// </summary>
        /// <param name="pin">A pointer to the object.</param>
        /// <param name="pinInfo">Pointer to an MBN_PIN_INFO structure. This contains the new PIN state info.</param>
        /// <param name="requestID">The request ID returned to the caller by the call that submitted the request.</param>
        /// <param name="status"> The result of the operation</param>
        public void OnChangeComplete(IMbnPin pin, ref MBN_PIN_INFO pinInfo, uint requestID, int status) {
            // pinInfo arrives by ref from COM and is passed on by value, so later changes made by
            // subscribers do not reach the caller's structure.
            var pin_args = new MbnPinEventArgs(MbnPinEventType.OnChangeComplete, pin, pinInfo, new MbbEventExArgs(requestID, status));
            FirePINEvent(pin_args);
        }
        /// <summary>
        /// Indicates the completion of a disable PIN request
        /// </summary>
        /// <param name="pin">A pointer to the object.</param>
        /// <param name="pinInfo">Pointer to an MBN_PIN_INFO structure. This contains the new PIN state info.</param>
        /// <param name="requestID">The request ID returned to the caller by the call that submitted the request.</param>
        /// <param name="status"> The result of the operation</param>
        public void OnDisableComplete(IMbnPin pin, ref MBN_PIN_INFO pinInfo, uint requestID, int status) {
            var pin_args = new MbnPinEventArgs(MbnPinEventType.OnDisableComplete, pin, pinInfo, new MbbEventExArgs(requestID, status));
            FirePINEvent(pin_args);
        }
        /// <summary>
        /// Indicates the completion of a Enable request.
        /// </summary>
        /// <param name="pin">A pointer to the object.</param>
        /// <param name="pinInfo">Pointer to an MBN_PIN_INFO structure. This contains the new PIN state info.</param>
        /// <param name="requestID">The request ID returned to the caller by the call that submitted the request.</param>
        /// <param name="status"> The result of the operation</param>
        public void OnEnableComplete(IMbnPin pin, ref MBN_PIN_INFO pinInfo, uint requestID, int status) {
            var pin_args = new MbnPinEventArgs(MbnPinEventType.OnEnableComplete, pin, pinInfo, new MbbEventExArgs(requestID, status));
            FirePINEvent(pin_args);
        }
        /// <summary>
        /// Indicates the completion of a Enter request.
        /// </summary>
        /// <param name="pin">A pointer to the object.</param>
        /// <param name="pinInfo">Pointer to an MBN_PIN_INFO structure. This contains the new PIN state info.</param>
        /// <param name="requestID"> The request ID returned to the caller by the call that submitted the request.</param>
        /// <param name="status"> The result of the operation.</param>
        public void OnEnterComplete(IMbnPin pin, ref MBN_PIN_INFO pinInfo, uint requestID, int status) {
            var pin_args = new MbnPinEventArgs(MbnPinEventType.OnEnterComplete, pin, pinInfo, new MbbEventExArgs(requestID, status));
            FirePINEvent(pin_args);
        }
        /// <summary>
        /// Indicates the completion of a Unblock request.
        /// </summary>
        /// <param name="pin">A pointer to the object.</param>
        /// <param name="pinInfo">Pointer to an MBN_PIN_INFO structure. This contains the new PIN state info.</param>
        /// <param name="requestID">The request ID returned to the caller by the call that submitted the request.</param>
        /// <param name="status"> The result of the operation.</param>
        public void OnUnblockComplete(IMbnPin pin, ref MBN_PIN_INFO pinInfo, uint requestID, int status) {
            var pin_args = new MbnPinEventArgs(MbnPinEventType.OnUnblockComplete, pin, pinInfo, new MbbEventExArgs(requestID, status));
            FirePINEvent(pin_args);
        }
        #endregion

        #region IMbnPinManagerEvents Members
        /// <summary>
        /// Indicates the completion of a GetPinState request
        /// </summary>
        /// <param name="pinManager">A pointer to the object.</param>
        /// <param name="pinInfo">Pointer to an MBN_PIN_INFO structure. This contains the new PIN state info.</param>
        /// <param name="requestID">The request ID returned to the caller by the call that submitted the request.</param>
        /// <param name="status"> The result of the operation.</param>
        public void OnGetPinStateComplete(IMbnPinManager pinManager, MBN_PIN_INFO pinInfo, uint requestID, int status) {
            var pinM_args = new MbnPinManagerEventArgs(MbnPinManagerEventType.OnGetPinStateComplete, pinManager, pinInfo, new MbbEventExArgs(requestID, status));
            FirePINManagerEvent(pinM_args);
        }
        /// <summary>
        /// Called when the PIN manager is ready to be queried to get any list of PINs supported
        /// </summary>
        /// <param name="pinManager">A pointer to the object.</param>
        public void OnPinListAvailable(IMbnPinManager pinManager) {
        }
        #endregion

        #region IMbnRadioEvents Members
        public void OnRadioStateChange(IMbnRadio newInterface) {
            // The radio object is cast to IMbnInterface before being wrapped. That cast throws if
            // the COM object does not expose IMbnInterface.
            var radio_args = new MbnRadioEventArgs(MbnRadioEventType.OnRadioStateChange, (IMbnInterface)newInterface);
            FireRadioEvent(radio_args);
        }

        public void OnSetSoftwareRadioStateComplete(IMbnRadio newInterface, uint requestID, int status) {
            var radio_args = new MbnRadioEventArgs(MbnRadioEventType.OnSetSoftwareRadioStateComplete, (IMbnInterface)newInterface, new MbbEventExArgs(requestID, status));
            FireRadioEvent(radio_args);
        }
        #endregion

        #region IMbnSmsEvents Members

        public void OnSetSmsConfigurationComplete(IMbnSms sms, uint requestID, int status) {
            var sms_args = new MbnSmsEventArgs(MbnSmsEventType.OnSetSmsConfigurationComplete, sms, new MbbEventExArgs(requestID, status));
            FireSmsEvent(sms_args);
        }

        public void OnSmsConfigurationChange(IMbnSms sms){
            var sms_args = new MbnSmsEventArgs(MbnSmsEventType.OnSmsConfigurationChange, sms);
            FireSmsEvent(sms_args);
        }

        public void OnSmsDeleteComplete(IMbnSms sms, uint requestID, int status){
            var sms_args = new MbnSmsEventArgs(MbnSmsEventType.OnSmsDeleteComplete, sms, new MbbEventExArgs(requestID, status));
            FireSmsEvent(sms_args);
        }

        public void OnSmsNewClass0Message(IMbnSms sms, MBN_SMS_FORMAT SmsFormat, Array readMsgs)
        {
            // Class 0 messages are unsolicited. The request args are null, and the more-messages
            // flag is always false.
            var sms_args = new MbnSmsEventArgs(MbnSmsEventType.OnSmsNewClass0Message, sms, null, new MbbSmsEventExArgs(SmsFormat, readMsgs, false));
            FireSmsEvent(sms_args);
        }
        public void OnSmsReadComplete(IMbnSms sms, MBN_SMS_FORMAT SmsFormat, Array readMsgs, bool moreMsgs, uint requestID, int status)
        {
            // moreMsgs is passed through so that subscribers can tell whether further
            // OnSmsReadComplete callbacks will follow for the same request.
            var sms_args = new MbnSmsEventArgs(MbnSmsEventType.OnSmsReadComplete, sms, new MbbEventExArgs(requestID, status), new MbbSmsEventExArgs(SmsFormat, readMsgs, moreMsgs));
            FireSmsEvent(sms_args);
        }

        public void OnSmsSendComplete(IMbnSms sms, uint requestID, int status){
            var sms_args = new MbnSmsEventArgs(MbnSmsEventType.OnSmsSendComplete, sms, new MbbEventExArgs(requestID, status));
            FireSmsEvent(sms_args);
        }

        public void OnSmsStatusChange(IMbnSms sms) {
            var sms_args = new MbnSmsEventArgs(MbnSmsEventType.OnSmsStatusChange, sms);
            FireSmsEvent(sms_args);
        }
        #endregion

        #region IMbnRegistrationEvents Members
        public void OnPacketServiceStateChange(IMbnRegistration newInterface){
            // The registration object is relayed as its IMbnInterface view, and the same cast
            // applies to all four registration callbacks.
            var regEvent_args = new MbnRegistrationEventArgs(MbnRegistrationEventType.OnPacketServiceStateChange, (IMbnInterface)newInterface);
            FireRegistrationEvent(regEvent_args);
        }
        public void OnRegisterModeAvailable(IMbnRegistration newInterface) {
            var regEvent_args = new MbnRegistrationEventArgs(MbnRegistrationEventType.OnRegisterModeAvailable, (IMbnInterface)newInterface);
            FireRegistrationEvent(regEvent_args);
        }
        public void OnRegisterStateChange(IMbnRegistration newInterface){
            var regEvent_args = new MbnRegistrationEventArgs(MbnRegistrationEventType.OnRegisterStateChange, (IMbnInterface)newInterface);
            FireRegistrationEvent(regEvent_args);
        }
        public void OnSetRegisterModeComplete(IMbnRegistration newInterface, uint requestID, int status) {
            var regEvent_args = new MbnRegistrationEventArgs(MbnRegistrationEventType.OnSetRegisterModeComplete, (IMbnInterface)newInterface, new MbbEventExArgs(requestID, status));
            FireRegistrationEvent(regEvent_args);
        }
        #endregion

        #region IMbnVendorSpecificEvents Members

        /// <summary>
        /// Called when vendor-specific event notification is received from the modem.
        /// </summary>
        /// <param name="vendorOperation">Specifies the vendor operation containing the DeviceId of the modem that sent the notification.</param>
        /// <param name="vendorSpecificData">Returns the event notification data.</param>
        public void OnEventNotification(IMbnVendorSpecificOperation vendorOperation, Array vendorSpecificData)
        {
            // Unsolicited vendor notifications carry no request, so the extended args are null.
            var vsEventExArgs = new MbnVendorSpecificEventArgs(MbnVendorSpecificEventType.OnEventNotification, vendorOperation, vendorSpecificData, null);
            FireVendorSpecificEvent(vsEventExArgs);
        }
        public void OnSetVendorSpecificComplete(IMbnVendorSpecificOperation vendorOperation, Array vendorSpecificData, uint requestID)
        {
            // This callback receives no status, so status is reported as 0. Because the request ID
            // is non-zero for real requests, the wrapper cannot show whether the vendor operation
            // failed.
            var vsEventExArgs = new MbnVendorSpecificEventArgs(MbnVendorSpecificEventType.OnSetVendorSpecificComplete, vendorOperation, vendorSpecificData, new MbbEventExArgs(requestID, 0));
            FireVendorSpecificEvent(vsEventExArgs);
        }

        #endregion

        #region IDisposable Members
        /// <summary>
        /// Disposing unadvises every sink registered in OnInit. Nothing here prevents a second
        /// Dispose from unadvising the same cookies again, and those failures are only logged.
        /// </summary>
        public void Dispose()
        {
            OnDeinit();
        }
        #endregion

        #region Private functions
        /// <summary>
        /// Fires a interface related event 
        /// </summary>
        /// <param name="ea">Reference to the event arguments</param>
        private void FireInterfaceEvent(MbnInterfaceEventArgs ea) {
            // This reads InterfaceID from the COM object for logging on every event, so a removed
            // interface whose object no longer answers can throw here before subscribers are
            // notified.
            string log = "Event: " + ea.Event.ToString() + " - DeviceID: " + ea.Interface.InterfaceID;
            // Completion events carry a request ID. A request ID of 0, or no extended args at all,
            // leaves the request and status out of the log line.
            if (ea.EventExArgs != null && ea.EventExArgs.RequestId != 0)
            {
                log += " - RequestID: " + ea.EventExArgs.RequestId.ToString() + " - Status: " + ea.EventExArgs.Status.ToString();
            }
            MbbLogger.LogMessage(TraceLevel.Verbose, "Interface-" + log);
            // Subscribers run on the COM callback thread, synchronously. An exception in a handler
            // propagates back into the COM call. The null check reads the field twice, so an
            // unsubscribe racing between the check and the call can null it out.
            if (iEvent != null) {iEvent(this, ea);}
        }
        /// <summary>
        /// Fires a connection related event 
        /// </summary>
        /// <param name="ea">Reference to the event arguments</param>
        private void FireConnectionEvent(MbnConnectionEventArgs ea) {
            string log = "Event: " + ea.Event.ToString() + " - DeviceID: " + ea.Connection.InterfaceID;
            if (ea.EventExArgs != null && ea.EventExArgs.RequestId != 0)
            {
                log += " - RequestID: " + ea.EventExArgs.RequestId.ToString() + " - Status: " + ea.EventExArgs.Status.ToString();
            }
            MbbLogger.LogMessage(TraceLevel.Verbose, "Connection-" + log);
            if (cEvent != null) { cEvent(this, ea); }
        }
        /// <summary>
        /// Fires a registration related event 
        /// </summary>
        /// <param name="ea">Reference to the event arguments</param>
        private void FireRegistrationEvent(MbnRegistrationEventArgs ea) {
            string log = "Event: " + ea.Event.ToString() + " - DeviceID: " + ea.Interface.InterfaceID;
            if (ea.EventExArgs != null && ea.EventExArgs.RequestId != 0)
            {
                log += " - RequestID: " + ea.EventExArgs.RequestId.ToString() + " - Status: " + ea.EventExArgs.Status.ToString();
            }
            MbbLogger.LogMessage(TraceLevel.Verbose, "Registration-" + log);
            if (regEvent != null) { regEvent(this, ea); }
        }
        /// <summary>
        /// Fires a signal related event 
        /// </summary>
        /// <param name="ea">Reference to the event arguments</param>
        private void FireSignalEvent(MbnSignalEventArgs ea) {
            // Signal events carry no request ID, so only the event name and device are logged.
            string log = "Event: " + ea.Event.ToString() + " - DeviceID: " + ea.Interface.InterfaceID;
            MbbLogger.LogMessage(TraceLevel.Verbose, "Signal-" + log);
            if (signEvent != null) { signEvent(this, ea); }
        }
        /// <summary>
        /// Fires a radio related event 
        /// </summary>
        /// <param name="ea">Reference to the event arguments</param>
        private void FireRadioEvent(MbnRadioEventArgs ea) {
            string log = "Event: " + ea.Event.ToString() + " - DeviceID: " + ea.Interface.InterfaceID;
            if (ea.EventExArgs != null && ea.EventExArgs.RequestId != 0)
            {
                log += " - RequestID: " + ea.EventExArgs.RequestId.ToString() + " - Status: " + ea.EventExArgs.Status.ToString();
            }
            MbbLogger.LogMessage(TraceLevel.Verbose, "Radio-" + log);
            if (radioEvent != null) { radioEvent(this, ea); }
        }
        /// <summary>
        /// Fires a sms related event 
        /// </summary>
        /// <param name="ea">Reference to the event arguments</param>
        private void FireSmsEvent(MbnSmsEventArgs ea)
        {
            // The IMbnSms object is cast to IMbnInterface to read the device ID. This relies on
            // the COM object also exposing IMbnInterface; otherwise the cast throws
            // InvalidCastException and the event is not relayed.
            string log = "Event: " + ea.Event.ToString() + " - DeviceID: " + ((IMbnInterface)ea.Sms).InterfaceID;
            if (ea.EventExArgs != null && ea.EventExArgs.RequestId != 0)
            {
                log += " - RequestID: " + ea.EventExArgs.RequestId.ToString() + " - Status: " + ea.EventExArgs.Status.ToString();
            }
            MbbLogger.LogMessage(TraceLevel.Verbose, "Sms-" + log);
            if (smsEvent != null) { smsEvent(this, ea); }
        }
        /// <summary>
        /// Fires a PIN related event 
        /// </summary>
        /// <param name="ea">Reference to the event arguments</param>
        private void FirePINEvent(MbnPinEventArgs ea) {
            // No device ID is logged for PIN events, so the IMbnPin object is never cast here.
            string log = "Event: " + ea.Event.ToString();
            if (ea.EventExArgs != null && ea.EventExArgs.RequestId != 0)
            {
                log += " - RequestID: " + ea.EventExArgs.RequestId.ToString() + " - Status: " + ea.EventExArgs.Status.ToString();
            }
            MbbLogger.LogMessage(TraceLevel.Verbose, "PIN-" + log);
            if (pinEvent != null) { pinEvent(this, ea); }
        }
        /// <summary>
        /// Fires a PINManager related event 
        /// </summary>
        /// <param name="ea">Reference to the event arguments</param>
        private void FirePINManagerEvent(MbnPinManagerEventArgs ea) {
            // The pin manager object is cast to IMbnInterface to read the device ID, with the same
            // reliance as the SMS cast.
            string log = "Event: " + ea.Event.ToString() + " - DeviceID: " + ((IMbnInterface)ea.PinManager).InterfaceID;
            if (ea.EventExArgs != null && ea.EventExArgs.RequestId != 0)
            {
                // Only this path formats Status through MbnError, so the log shows a name for
                // known error codes and the number otherwise.
                log += " - RequestID: " + ea.EventExArgs.RequestId.ToString() + " - Status: " + ((MbnError)ea.EventExArgs.Status).ToString();
            }
            MbbLogger.LogMessage(TraceLevel.Verbose, "PINManager-" + log);
            if (pinManagerEvent != null) { pinManagerEvent(this, ea); }
        }
        /// <summary>
        /// Fires a connection profile related event 
        /// </summary>
        /// <param name="ea">Reference to the event arguments</param>
        private void FireConnectionProfileEvent(MbnConnectionProfileEventArgs ea) {
            // The log string built here is not the one written. The cast to IMbnInterface still
            // runs and can still throw before subscribers are notified.
            string log = "Event: " + ea.Event.ToString() + " - DeviceID: " + ((IMbnInterface)ea.Profile).InterfaceID;
            MbbLogger.LogMessage(TraceLevel.Verbose, "ConnectionProfile: " + ea.Event.ToString());
            if (cpEvent != null) { cpEvent(this, ea); }
        }
        /// <summary>
        /// Fires a vendor specific related event 
        /// </summary>
        /// <param name="ea">Reference to the event arguments</param>
        private void FireVendorSpecificEvent(MbnVendorSpecificEventArgs ea)
        {
            // As with the profile events, the cast runs for its side effects only. Only the event
            // name reaches the log.
            string log = "Event: " + ea.Event.ToString() + " - DeviceID: " + ((IMbnInterface)ea.VendorOperation).InterfaceID;
            MbbLogger.LogMessage(TraceLevel.Verbose, "VendorSpecific: " + ea.Event.ToString());
            if (vendorSpecificEvent != null) { vendorSpecificEvent(this, ea); }
        }
        /// <summary>
        /// registers event handling
        /// </summary>
        private void OnInit()
        {
            // The twelve slots here must match OnDeinit index for index. Cookie i is later
            // unadvised with GUID i, so reordering one array without the other unadvises the wrong
            // sink.
            Guid[] guidArr = new Guid[12];
            UInt32[] cookieArr = new UInt32[12];

            guidArr[0] = typeof(IMbnInterfaceEvents).GUID;
            guidArr[1] = typeof(IMbnInterfaceManagerEvents).GUID;
            guidArr[2] = typeof(IMbnRegistrationEvents).GUID;
            guidArr[3] = typeof(IMbnPinEvents).GUID;
            guidArr[4] = typeof(IMbnRadioEvents).GUID;
            guidArr[5] = typeof(IMbnConnectionEvents).GUID;
            guidArr[6] = typeof(IMbnConnectionManagerEvents).GUID;
            guidArr[7] = typeof(IMbnSignalEvents).GUID;
            guidArr[8] = typeof(IMbnSmsEvents).GUID;
            guidArr[9] = typeof(IMbnConnectionProfileManagerEvents).GUID;
            guidArr[10] = typeof(IMbnPinManagerEvents).GUID;
            guidArr[11] = typeof(IMbnVendorSpecificEvents).GUID;

            // This passes the object itself as the sink, so it must implement every event
            // interface listed above. The object becomes live for callbacks before the constructor
            // returns.
            RegisterEvents(this, ref guidArr, ref cookieArr);
            // Each cookie is copied into its own field so that OnDeinit can rebuild the same
            // GUID-to-cookie pairing. A cookie of 0 means that registration failed.
            cookie_intf = cookieArr[0];
            cookie_intfM = cookieArr[1];
            cookie_reg = cookieArr[2];
            cookie_pin = cookieArr[3];
            cookie_radio = cookieArr[4];
            cookie_conn = cookieArr[5];
            cookie_connM = cookieArr[6];
            cookie_sign = cookieArr[7];
            cookie_sms = cookieArr[8];
            cookie_connProfM = cookieArr[9];
            cookie_pinM = cookieArr[10];
            cookie_vendor = cookieArr[11];
        }
        /// <summary>
        /// deregisters event handling
        /// </summary>
        private void OnDeinit()
        {
            // The GUID order must be identical to OnInit. Each cookie below is paired with the
            // GUID at the same index when it is unadvised.
            Guid[] guidArr = new Guid[12];
            UInt32[] cookieArr = new UInt32[12];
            guidArr[0] = typeof(IMbnInterfaceEvents).GUID;
            guidArr[1] = typeof(IMbnInterfaceManagerEvents).GUID;
            guidArr[2] = typeof(IMbnRegistrationEvents).GUID;
            guidArr[3] = typeof(IMbnPinEvents).GUID;
            guidArr[4] = typeof(IMbnRadioEvents).GUID;
            guidArr[5] = typeof(IMbnConnectionEvents).GUID;
            guidArr[6] = typeof(IMbnConnectionManagerEvents).GUID;
            guidArr[7] = typeof(IMbnSignalEvents).GUID;
            guidArr[8] = typeof(IMbnSmsEvents).GUID;
            guidArr[9] = typeof(IMbnConnectionProfileManagerEvents).GUID;
            guidArr[10] = typeof(IMbnPinManagerEvents).GUID;
            guidArr[11] = typeof(IMbnVendorSpecificEvents).GUID;

            // Cookies are written back from the fields into the same indices that OnInit read them
            // from.
            cookieArr[0] = cookie_intf;
            cookieArr[1] = cookie_intfM;
            cookieArr[2] = cookie_reg;
            cookieArr[3] = cookie_pin;
            cookieArr[4] = cookie_radio;
            cookieArr[5] = cookie_conn;
            cookieArr[6] = cookie_connM;
            cookieArr[7] = cookie_sign;
            cookieArr[8] = cookie_sms;
            cookieArr[9] = cookie_connProfM;
            cookieArr[10] = cookie_pinM;
            cookieArr[11] = cookie_vendor;

            DeregisterEvents(ref guidArr, ref cookieArr);
        }
        /// <summary>
        /// Register one particular event
        /// </summary>
        /// <param name="iUnk">Pointer to the event callback</param>
        /// <param name="guid">The event's GUID</param>
        /// <param name="cookie">Pointer to the unique key (callback referneces) u32bit</param>
        public void RegisterEvent(Object iUnk, Guid guid, out uint cookie)
        {
            IConnectionPoint cp = null;
            Guid iidNotifySink = guid; 
            cookie = 0;

            try
            {
                // The GUID decides which of the three connection point containers is used. A GUID
                // that matches none of the three groups leaves the cookie at 0 and registers
                // nothing.
                if (iidNotifySink == typeof(IMbnInterfaceManagerEvents).GUID || 
                    iidNotifySink == typeof(IMbnInterfaceEvents).GUID ||
                    iidNotifySink == typeof(IMbnPinEvents).GUID || 
                    iidNotifySink == typeof(IMbnRadioEvents).GUID ||
                    iidNotifySink == typeof(IMbnVendorSpecificEvents).GUID ||
                    iidNotifySink == typeof(IMbnRegistrationEvents).GUID ||
                    iidNotifySink == typeof(IMbnServiceActivationEvents).GUID ||
                    iidNotifySink == typeof(IMbnPinManagerEvents).GUID ||
                    iidNotifySink == typeof(IMbnSignalEvents).GUID ||
                    iidNotifySink == typeof(IMbnSmsEvents).GUID ||
                    iidNotifySink == typeof(IMbnConnectionContextEvents).GUID)
                {
                    // Every event GUID not routed to the connection or connection-profile managers
                    // goes to the interface manager's connection point, including several this
                    // class does not implement. Advise then hands this object to COM as the sink,
                    // so the object must implement the matching event interface for the call to
                    // succeed.
                    m_InterfaceManagerCPC.FindConnectionPoint(ref iidNotifySink, out cp);
                    cp.Advise(iUnk, out cookie);
                }
                else if (iidNotifySink == typeof(IMbnConnectionManagerEvents).GUID ||
                    iidNotifySink == typeof(IMbnConnectionEvents).GUID)
                {
                    m_ConnectionManagerCPC.FindConnectionPoint(ref iidNotifySink, out cp);
                    cp.Advise(iUnk, out cookie);
                }
                else if (iidNotifySink == typeof(IMbnConnectionProfileManagerEvents).GUID ||
                    iidNotifySink == typeof(IMbnConnectionProfileEvents).GUID)
                {
                    m_ConnectionProfileManagerCPC.FindConnectionPoint(ref iidNotifySink, out cp);
                    cp.Advise(iUnk, out cookie);
                }
            }
            catch (Exception e)
            {
                MbbLogger.LogException(e);
                e.GetBaseException();
            }
        }

        /// <summary>
        /// Register multiple event
        /// </summary>
        /// <param name="iUnk">Pointer to the event callback</param>
        /// <param name="guidArr">array of the events' GUIDs</param>
        /// <param name="cookieArr">reference to array containg the (caller side array) notifyer_callback references.</param>
        public void RegisterEvents(Object iUnk, ref Guid[] guidArr, ref UInt32[] cookieArr)
        {
            // The index advances in step with the foreach, so cookieArr must be at least as long
            // as guidArr or the call throws IndexOutOfRangeException. Writing into the array
            // elements through out fills the caller's array directly.
            int i = 0;
            foreach (Guid guid in guidArr)
            {
                RegisterEvent(iUnk, guid, out cookieArr[i++]);
            }
        }
        /// <summary>
        /// Dergisters Event
        /// </summary>
        /// <param name="guid">The event's GUID</param>
        /// <param name="cookie">Pointer to the unique key (callback referneces) u32bit</param>
        public void DeregisterEvent(Guid guid, uint cookie)
        {
            // The cookie alone does not record which container it came from. Unadvise is therefore
            // tried on the interface manager first, then the connection manager, then the
            // connection profile manager, and each failure is logged before the next container is
            // tried.
            IConnectionPoint cp = null;
            Guid iidNotifySink = guid;
            try
            {
                // FindConnectionPoint may fail or return a connection point that rejects the
                // cookie. Either case throws, and that drops through to the next container.
                m_InterfaceManagerCPC.FindConnectionPoint(ref iidNotifySink, out cp);
                cp.Unadvise(cookie);
            }
            catch (Exception e)
            {
                MbbLogger.LogException(e);
                e.GetBaseException();
                try
                {
                    m_ConnectionManagerCPC.FindConnectionPoint(ref iidNotifySink, out cp);
                    cp.Unadvise(cookie);
                }
                catch (Exception s)
                {
                    MbbLogger.LogException(s);
                    s.GetBaseException();
                    try
                    {
                        m_ConnectionProfileManagerCPC.FindConnectionPoint(ref iidNotifySink, out cp);
                        cp.Unadvise(cookie);
                    }
                    catch(Exception f)
                    {
                        MbbLogger.LogException(f);
                        f.GetBaseException();
                    }
                }
            }
        }
        /// <summary>
        /// Dergisters Multiple Events
        /// </summary>
        /// <param name="guidArr">array of the events' GUIDs</param>
        /// <param name="cookieArr">reference to array containg the (caller side array) notifyer_callback references.</param>
        public void DeregisterEvents(ref Guid[] guidArr, ref UInt32[] cookieArr)
        {
            // cookieArr must be at least as long as guidArr. A cookie of 0 is still passed to
            // DeregisterEvent and is rejected there with a logged exception.
            int i = 0;
            foreach (Guid guid in guidArr)
            {
                DeregisterEvent(guid, cookieArr[i++]);
            }
        }
        #endregion //Private functions
    }

    #endregion


}
