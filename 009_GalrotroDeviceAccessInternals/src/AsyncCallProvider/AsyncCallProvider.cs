/*
 * Hands out per-call helper objects that run device operations asynchronously. Mobile calls wrap
 * either of two device access interfaces, and SMS calls also carry the delegate handler given at
 * construction. Each getter rejects a null argument with ArgumentNullException and returns a fresh
 * object, so the results share no state apart from that handler.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Internals.AsyncCallProvider {
    internal class AsyncCallProvider: IL1AsyncCallProvider {
        private readonly IL0DelegateHandler delegateHandler;

        /// <summary>
        /// The handler is checked here because the SMS calls receive it and do not check it again.
        /// </summary>
        internal AsyncCallProvider(IL0DelegateHandler delegateHandler) {
            if(delegateHandler == null) {
                throw new ArgumentNullException("delegateHandler");
            }

            this.delegateHandler = delegateHandler;
        }


        public IL1MobileAsyncCall GetalvoZoAsyncCall(IMobileConnectionServices mobileDeviceAccess) {
            if(mobileDeviceAccess == null) {
                throw new ArgumentNullException("mobileDeviceAccess");
            }

            return new MobileAsyncCall(mobileDeviceAccess);
        }


        public IL1SmsAsyncCall GetSmsAsyncCall(ISmsHandler smsDeviceAccess) {
            if(smsDeviceAccess == null) {
                throw new ArgumentNullException("smsDeviceAccess");
            }

            return new SmsAsyncCall(this.delegateHandler, smsDeviceAccess);
        }


        public IL1MobileAsyncCall GetalvoZoAsyncCall(IL1MobileDeviceAccess mobileDeviceAccess) {
            if(mobileDeviceAccess == null) {
                throw new ArgumentNullException("mobileDeviceAccess");
            }

            return new MobileAsyncCall(mobileDeviceAccess);
        }
    }
}
