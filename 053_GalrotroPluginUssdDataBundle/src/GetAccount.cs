/*
 * Looks up the account's payment type over USSD in the background and publishes the result through
 * the BuyDataBundle button's plugin Param. RequestAccount stores the number, sets Param to
 * AskForAccount as a pending marker and queues SendUssdCommand on the thread pool. That worker
 * sends the request, and AnalyseResponse maps the reply to PrepaidAccount, PostpaidAccount or
 * AccountError, which then overwrites Param. RequestAccount returns before any reply arrives, so
 * callers must watch Param for the change.
 */
using System;
using System.Threading;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;

namespace Galrotro.Plugin.UssdDataBundle
{
    class GetAccount : CommonDataBundle
    {
        private Galrotro.Data.UssdResultCode ussdResultCode;
        private string ussdResponse = String.Empty;
        private string ussdNumber;
        /// <summary>
        /// Exact, case-sensitive text a valid reply has to start with; the account word follows it.
        /// </summary>
        private string prefix = "Current payment type is:";
        private int accountTimeout = 10;

        internal void RequestAccount(Tracer tracer, string param)
        {
            if (String.IsNullOrEmpty(param))
            {
                tracer.WriteErrorLine("*DaBdlU* USSD number is missing");
            }
            tracer.WriteTraceLine("*DaBdlU* Waiting for PaymentType");
            // Param is reset before the worker is queued, so a result left by an earlier request
            // is replaced before this one starts.
            OpcoSettings.Profile.OpcoButtons["BuyDataBundle"].Plugin.Param = AskForAccount;
            this.ussdResponse = String.Empty;
            // The worker reads this field and writes ussdResponse and ussdResultCode, so these
            // fields are shared between the calling thread and the pool thread.
            ussdNumber = param;
            ThreadPool.QueueUserWorkItem(o =>
            {
                SendUssdCommand();
            });
        }

        private void SendUssdCommand()
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    ussdResponse = Simu.SendReceiveUssd(ussdNumber, accountTimeout, Simu.Response1, out ussdResultCode); 
                    tracer.WriteTraceLine("*DaBdlU* PaymentType(PaymentTypeUssdResponse)=" + ussdResponse);
                    // An empty reply leaves Param at AskForAccount, and so does any exception
                    // caught below.
                    if (!String.IsNullOrEmpty(ussdResponse))
                    {
                        if (ussdResponse != AccountError)
                        {
                            string accountType = AnalyseResponse(ussdResponse);
                            OpcoSettings.Profile.OpcoButtons["BuyDataBundle"].Plugin.Param = accountType;
                        }
                        else
                        {
                            tracer.WriteTraceLine("*DaBdlU* Invalid AccountType received");
                            OpcoSettings.Profile.OpcoButtons["BuyDataBundle"].Plugin.Param = AccountError;
                        }
                    }
                }
                catch (Exception exp)
                {
                    tracer.WriteErrorLine(exp);
                }
            }
        }

        private string AnalyseResponse(string ussdResponse)
        {
            string message = ussdResponse;
            using (Tracer tracer = new Tracer())
            {
                if (!message.StartsWith(prefix, StringComparison.Ordinal))
                {
                    tracer.WriteTraceLine("*DaBdlU* no or invalid message prefix");
                    return AccountError;
                }
            }
            // Only the first space-separated word after the prefix is used; for "Current payment
            // type is: X Y" that word is "X". If nothing follows the prefix, subStrings is empty
            // and indexing it throws, which the catch in SendUssdCommand logs.
            string main = message.Substring(prefix.Length);
            string[] subStrings = main.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
            string textAccount = subStrings[0].TrimStart();

            // Matching ignores case, and a hybrid account is reported as prepaid.
            if (String.Compare(PrepaidAccount, textAccount, StringComparison.OrdinalIgnoreCase) == 0 || String.Compare(HybridAccount, textAccount, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return PrepaidAccount;
            }
            if (String.Compare(PostpaidAccount, textAccount, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return PostpaidAccount;
            }
            return AccountError;
        }
    }
}
