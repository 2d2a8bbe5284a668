/*
 * Runs one configured web service call on a background thread and then performs the follow-up
 * action named by the call definition. CallWs only starts the thread and returns at once. Run does
 * the work: it may redirect the call to a local endpoint, expands special variables in string
 * inputs, and invokes the method. On success it hands the outputs to a popup, a browser or a
 * plugin. Exceptions in either method are written to the tracer and are not rethrown to the
 * caller.
 */
using System;
using System.Linq;
using System.Threading;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl
{
    internal class PrepaidWsCaller
    {
        private Thread myThread;
        private readonly WsCallDef myWsCall;

        internal PrepaidWsCaller(WsCallDef myWsCall)
        {
            this.myWsCall = myWsCall;
        }
        
        internal void CallWs()
        {
            using (Tracer tr = new Tracer())
            {
                try
                {
                    // The thread copies the caller's culture and UI culture, so formatting and
                    // localized texts in the call and in any later dialog match the caller's.
                    // IsBackground keeps this thread from holding the process open.
                    myThread = new Thread(Run)
                    {
                        Name = "PREP_WS",
                        IsBackground = true,
                        CurrentCulture = Thread.CurrentThread.CurrentCulture,
                        CurrentUICulture = Thread.CurrentThread.CurrentUICulture
                    };
                    myThread.Start();
                }
                catch (Exception eIn)
                {
                    tr.WriteErrorLine(eIn.ToString());
                }
            }
        }

        private void Run()
        {
            // The tracer is disposed in finally instead of by a using block; it is released on
            // every path either way.
            Tracer tr = new Tracer();
            try
            {
                // If the TEST registry value contains simulatewscall; (the case is ignored), the
                // URL and namespace of the call definition are overwritten with fixed local values
                // before the proxy is built.
                string overwritePrepaid = RegistryData.ReadMisaliaRegistry(RegistryData.Where.Both, "TEST", true);

                if (!String.IsNullOrEmpty(overwritePrepaid))
                {
                    if (overwritePrepaid.IndexOf("simulatewscall;", StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        myWsCall.WsUrl = "http://localhost/GalrotroService/Service1.asmx";
                        myWsCall.TargetNamespace = "http://tempuri.org/";
                    }
                }

                var ws = new WebServiceProxy(myWsCall.Protocol,
                                             myWsCall.TargetNamespace,
                                             null,
                                             null,
                                             OpcoSettings.Profile.Balance.Timeout);

                var inputsDic = myWsCall.WsInputsDic();
                var outputsDic = myWsCall.WsOutputsDic();

                // Keys are copied to a list first, because assigning into inputsDic while
                // enumerating its live key collection would invalidate the enumerator. Only values
                // whose runtime type is String are expanded; other values pass unchanged.
                foreach (string key in inputsDic.Keys.Cast<string>().ToList())
                {
                    if (inputsDic[key].GetType().Name == "String")
                    {
                        inputsDic[key] = Utilities.ReplaceSpecialVars(inputsDic[key].ToString(), MisaliaSettings.Profile);
                    }
                }

                // outputsDic is passed by ref, so the proxy may fill or replace it; the action
                // chosen below reads the outputs from it.
                bool returnValue = ws.CallWsMethod(myWsCall.WsUrl, myWsCall.MethodName, inputsDic, ref outputsDic);

                if (returnValue)
                {
                    switch (myWsCall.Action)
                    {
                        case MessagePostAction.NoAction:
                            break;

                        case MessagePostAction.PopUp:
                            myWsCall.CallMessageBox(outputsDic, MisaliaSettings.Profile);
                            break;

                        case MessagePostAction.OpenUrl:
                            myWsCall.CallBrowser(tr, outputsDic, MisaliaSettings.Profile);
                            break;

                        case MessagePostAction.CallPlugin:
                            myWsCall.CallPlugin(tr, outputsDic, MisaliaSettings.Profile);
                            break;

                        // Action values not listed above are only traced.
                        default:
                            tr.WriteTraceLine("Action:" + myWsCall.Action);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                tr.WriteErrorLine("PrepaidWS: " + ex);
            }
            finally
            {
                tr.Dispose();
            }
        }
    }
}
