/*
 * Reacts to the no-SIM event by reporting an error that names the current WAN device model, except
 * in quick-start products. The GUI is enabled and made visible first, other dialogs are hidden
 * while the message shows, and the finally block shows them again even if reporting throws.
 */
using System;
using Galrotro.CommonDialogs;
using Galrotro.Data;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace QUALALIA.ApplicationHost.Impl
{
	internal class NoSimPresentEventHandler : Module3EventHandler
	{
        public NoSimPresentEventHandler(ServiceManager serviceManager)
            : base(EventType.NoSimPresent, serviceManager)
        {
        }

        public override void HandleEvent(EventData eventData, Tracer tracer)
        {
            if (EnvironmentData.GetInstance().Product.IsQuickStart)
            {
                return;
            }

            ServiceManager.SetGuiEnabledVisible();
            
            try
            {
                DialogFormBase.SetInvisible();

                DisplayMessages.ReportError(MessageID.MsgNoSimPresent, Galrotro.DataAccessor.MisaliaSettings.Profile.Wans.Current.Model);
            }
            catch (Exception e)
            {
                tracer.WriteErrorLine(e);
            }
            finally
            {
                DialogFormBase.SetVisible();
            }
        }
	}
}
