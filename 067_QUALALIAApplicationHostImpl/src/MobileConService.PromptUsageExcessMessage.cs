/*
 * Decides whether a connection may go ahead once the WWAN usage limit has been exceeded. If the
 * profile's Prevent setting is Enabled, it shows an information message and refuses. Otherwise it
 * asks the user and returns the answer.
 */
using Galrotro.CommonDialogs;
using Galrotro.Data;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using Resources = Galrotro.Resources;

namespace QUALALIA.ApplicationHost.Impl
{
    internal class PromptUsageExcessMessage
    {
        internal bool IsConnectAllowed()
        {
            using (var t = new Tracer())
            {
                // Boxed into an object only for the trace line below.
                object limit = Galrotro.DataAccessor.MisaliaSettings.Profile.UsageData.WWAN.Prevent;
                t.WriteTraceLine("UsageLimit exceeded: Prevent = " + limit);
                if (Galrotro.DataAccessor.MisaliaSettings.Profile.UsageData.WWAN.Prevent == TFU.Enabled)
                {
                    DisplayMessages.ShowInformationMessageBtnCancel(MessageID.DataUsageExceededMessage, 
                                                                    false, false);
                    return false;
                }
                if (!DisplayMessages.DisplayQuestion(Resources.Strings.MsgTextNoConnectionCheckUsageLimits))
                {
                    return false;
                }
                return true;
            }
        }
    }
}
