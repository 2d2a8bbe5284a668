/*
 * Maps a OneParamException's message ID to a handler. The UltraCard SMS broadband failure gets a
 * handler using the asynchronous mobile call, and the camp-on failure gets one using the progress
 * bar. The automatic-authentication check gets the unsolicited-USSD handler. Both dependencies are
 * stored once and passed to the new handlers.
 */
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Contracts.Adapter;
using Galrotro.Data;
using Galrotro.Base.Contracts;

namespace QUALALIA.ApplicationHost.Impl
{
    internal class OneParamExceptionHandlerFactory
    {
        readonly IL1MobileAsyncCall mobileAsyncCall;
        readonly IProgressbarAdapter progressbar;

        public OneParamExceptionHandlerFactory( IProgressbarAdapter progressbar, IL1MobileAsyncCall mobileAsyncCall )
        {
            this.mobileAsyncCall = mobileAsyncCall;
            this.progressbar = progressbar;
        }

        public OneParamExceptionHandler CreateHandler( OneParamException e )
        {
            switch ( e.Id )
            {
                case MessageID.IDS_CONNECTION_FAILED_UC_SMS_BROADBAND:
                    {
                        return new UltraCardSwitchSmsHandler( mobileAsyncCall );
                    }
                case MessageID.IDS_CONNECTION_FAILED_COULD_NOT_CAMP_ON:
                    {
                        return new CouldNotCampOnSelectedOperatorHandler( progressbar );
                    }
                case MessageID.IDS_CHECK_AUTOMATIC_AUTHENTICATION:
                    {
                        return new UnsolicitiedUssdHandler();
                    }
            }

            // Any other ID yields null, so callers must check for a handler before calling Handle.
            return null;
        }
    }
}
