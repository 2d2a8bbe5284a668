using Galrotro.Base.Contracts;
using Galrotro.CommonDialogs;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl
{
    /// <summary>
    /// Usage limit excess handler
    /// </summary>
	internal class UsageExcessHandler
	{
		/// <summary>
        /// Raised in case the OK button is clicked.
		/// </summary>
		internal event Action OnConnectAllowed;

		internal UsageExcessHandler()
		{
		}

		/// <summary>
		/// Determines whether the connection is permitted given the current settings and displays an 
		/// appropriate error messages.
		/// </summary>
		/// <returns></returns>
		internal bool IsConnectAllowed()
		{
			using (Tracer tracer = new Tracer())
			{
				// The trace names this method's caller context as an exceeded limit; this method
				// is only meant to run once a limit is known to be exceeded.
				tracer.WriteTraceLine("UsageLimit exceeded: Prevent = " + MisaliaSettings.Profile.UsageData.WWAN.Prevent, new object[0]);

                // Cannot continue if prevent is on.
				if (MisaliaSettings.Profile.UsageData.WWAN.Prevent == TFU.on)
				{
                    // With Prevent on, the user only gets a cancel notice and is never asked.
                    DisplayMessages.ShowInformationMessageBtnCancel(MessageID.MessageIDin_excess_of_usage_limitsConnectCanceled, false, false);
					return false;
				}

                // Only allow connection if we are electing to ignore the message.
				if (!DisplayMessages.DisplayQuestion(Galrotro.Resources.Strings.MsgTextNoConnectionCheckUsageLimits))
				{
					// Declining the question blocks the connection. OnConnectAllowed is never
					// raised by this method.
					return false;
				}

				return true;
			}
        }
    }
}
