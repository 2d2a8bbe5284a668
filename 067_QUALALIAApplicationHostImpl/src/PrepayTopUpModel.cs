/*
 * Runs the prepaid top-up dialog. PrepaidTopUp turns USSD handling off, shows the voucher code
 * form modally over the main form, and turns USSD back on in a finally block even if the form
 * throws. The form's help request goes to ShowPrepayTopUpHelp, which opens a dedicated HTML help
 * file when one is configured and otherwise the general help file at the prepay topic.
 */
using System;
using System.Windows.Forms;
using QUALALIA.ApplicationHost.Impl.SecondaryWindows;
using Galrotro.CommonDialogs;
using Galrotro.Contracts.Adapter;
using Galrotro.Core.Contracts;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Resources;

namespace QUALALIA.ApplicationHost.Impl
{
	internal class PrepayTopUpModel
	{
		private readonly ICoreInstanceProvider coreInstanceProvider;
		private readonly ServiceManager serviceManager;
		private readonly IGuiAdapter guiAdapter;
		private readonly IUserDialogsAdapter userDialogsAdapter;

		internal PrepayTopUpModel(ICoreInstanceProvider coreInstanceProvider,
            ServiceManager serviceManager,
            IGuiAdapter guiAdapter,
            IUserDialogsAdapter userDialogsAdapter)
		{
			this.coreInstanceProvider = coreInstanceProvider;
			this.serviceManager = serviceManager;
			this.guiAdapter = guiAdapter;
			this.userDialogsAdapter = userDialogsAdapter;
		}

		public void PrepaidTopUp()
		{
			IUssdHandler ussdHandler = coreInstanceProvider.GetInstanceOf<IUssdHandler>();
			using (Tracer tracer = new Tracer())
			{
				try
				{
					ussdHandler.UssdEnabled = false;

					using (var vcForm = new frmVoucherCode(serviceManager))
					{
						// The handler lives only as long as the form, which the using block
						// disposes.
						vcForm.ShowHelp += (sender, eargs) => ShowPrepayTopUpHelp(sender);
						DialogResult result = vcForm.ShowDialog(guiAdapter.MainForm);

						// After the form closes, the trace records the dialog result and the
						// voucher message from settings.
						tracer.WriteTraceLine("DialogResult=" + result + "; Result=" + OpcoSettings.Profile.Voucher.Message);
					}
				}
				catch (Exception e)
				{
					tracer.WriteErrorLine(e);
				}
				finally
				{
					ussdHandler.UssdEnabled = true;
				}
			}
		}

        private void ShowPrepayTopUpHelp(object sender)
		{
			Control ctl = sender as Control;

			// check first if Prepaid help file is defined in language settings
			string prepayTopupHelp = GuiElements.PrepayTopupHelpFileName;
			// With no dedicated file configured, the general help file is opened at the prepay
			// topic.
			if (string.IsNullOrEmpty(prepayTopupHelp))
			{
                DisplayMessages.ShowHelp(ctl, EnvironmentData.GetInstance().Languages.HelpfileMobileConnect, HelpNavigator.Topic, QualaliaHelpTopics.ViewPrepay);
			}
			else
			{
				// Add Vouchercode display name section
				string caption = string.IsNullOrEmpty(OpcoSettings.Profile.Voucher.VoucherCodeTitle)
					? Strings.VoucherCodeTitle
					: OpcoSettings.Profile.Voucher.VoucherCodeTitle + Strings.StringHelp.Replace("&", " ");

				userDialogsAdapter.ShowHtmlFile(prepayTopupHelp, caption, false);
			}
		}
	}
}
