/*
 * Shows the prepaid top-up dialog whenever the core's voucher data raises PrepaidTopUp, switching
 * USSD handling off for the duration. The voucher data object is fetched once in the constructor
 * and passed to the dialog unchanged.
 */
using System;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.LogEngine;

namespace Galrotro.Gui.Model.PrepayTopUp
{
    internal partial class PrepayTopUpModel : IPrepayTopUpAdapter, IPeriodicUpdaterProviderAdapter
    {
        private readonly ICoreInstanceProvider coreInstanceProvider;
        private readonly IUserDialogsModel userDialogsModel;
        private readonly IVoucherData voucherTopUpData;

        private IPeriodicUpdater periodicUpdater;

        internal PrepayTopUpModel(ICoreInstanceProvider coreInstanceProvider, IUserDialogsModel userDialogsModel)
        {
            this.coreInstanceProvider = coreInstanceProvider;
            this.userDialogsModel = userDialogsModel;
            voucherTopUpData = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>().VoucherData;
            voucherTopUpData.PrepaidTopUp += PrepaidTopUp;
        }

        #region Event Handling

        private void PrepaidTopUp()
        {
            var ussdHandler = coreInstanceProvider.GetInstanceOf<IUssdHandler>();

            using (var tracer = new Tracer())
            {
                try
                {
                    // USSD stays off while the dialog is open. The finally block turns it back on
                    // even when showing the dialog throws, and the exception is only written to
                    // the tracer.
                    ussdHandler.UssdEnabled = false;

                    userDialogsModel.ShowPrepaidTopUp(voucherTopUpData);
                }
                catch (Exception exception)
                {
                    tracer.WriteErrorLine(exception);
                }
                finally
                {
                    ussdHandler.UssdEnabled = true;
                }
            }
        }

        #endregion
    }
}
