/*
 * Sends a USSD command whose handling depends on a carrier code read at initialization. Initialize
 * reads the VF_PLMN value from the current user's registry into plmn, and Execute uses it to pick
 * a branch: a plain send, a send-and-receive whose reply is shown to the user, or a
 * send-and-receive whose "0" or "1" reply may change the market segment. Initialize must run
 * before Execute; otherwise plmn is empty and the raw send branch is taken. Exceptions in Execute
 * are logged and returned as its result rather than thrown.
 */
using System;

using QUALALIA;

using Microsoft.Win32;

using Galrotro.Base.Contracts;
using Galrotro.CommonDialogs;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Platform;
using static Galrotro.Platform.Utilities;

namespace Galrotro.Plugin.SendUssd
{
	public class Plugin : IL0Plugin
	{
		/// <summary>
		/// Carrier code set by Initialize; it stays empty before that call or when the registry
		/// read yields nothing, which sends Execute to the raw fallback branch.
		/// </summary>
		private string plmn = string.Empty;

		public Plugin()
		{
			using (Tracer tracer = new Tracer("SendUssd"))
			{
			}
		}

		public void Dispose()
		{
			Dispose(true);

			GC.SuppressFinalize(this);
		}

		~Plugin()
		{
			Dispose(false);
		}

		protected void Dispose(bool disposing)
		{
		}

		public void Initialize()
		{
			using (Tracer tracer = new Tracer())
			{
				try
				{
					plmn = string.Empty;

					string errorStatus = string.Empty;

					RegistryHandler.GetRegistryValue(RegistryHive.CurrentUser, CommonStrings.RegistryKeyCurrentUser, "VF_PLMN", RegistryValueKind.String, out plmn, out errorStatus);

					// An empty result means the read failed or the value is blank, so the reported
					// error status is logged instead of the code.
					if (string.IsNullOrEmpty(plmn))
					{
						tracer.WriteErrorLine(errorStatus);
					}
					else
					{
						tracer.WriteTraceLine("VF_PLMN=" + plmn + ";Parameter=" + Parameter);
					}
				}
				catch (Exception ex)
				{
					tracer.WriteErrorLine(ex);
				}
			}
		}

		public string Name
		{
			get
			{
				return "SendUssd";
			}
		}

		public string Parameter
		{
			get; set;
		}

		/// <summary>
		/// Every branch except "22801" casts param to string, so a non-string param throws and that
		/// exception becomes the return value; the "22801" branch sends the Parameter property
		/// instead.
		/// </summary>
		public object Execute(object param)
		{
			using (Tracer tracer = new Tracer(param))
			{
				try
				{
					tracer.WriteTraceLine(Parameter);

					VMCAPI qualalia = new VMCAPI();

					qualalia.Logging = false;

					if (plmn == "22601" || plmn == "64004")
					{
						GenericSend(qualalia, USSD.VFone, (string)param);
					}
					else if (plmn == "62002")
					{
						Ghana(tracer, qualalia, (string)param);
					}
					else if (plmn == "22801")
					{
						Switzerland(tracer, qualalia, Parameter);
					}
					else
					{
						GenericSend(qualalia, USSD.RAW, (string)param);
					}

					return null;
				}
				catch (Exception ex)
				{
					tracer.WriteErrorLine(ex);

					return ex;
				}
			}
		}

		private void GenericSend(VMCAPI qualalia, USSD ussdType, string param)
		{
			// The send uses a value of 30, while both reply-reading branches pass 60.
			qualalia.SendUssdCommand(ussdType, param, 30);
		}

		private void Ghana(Tracer tracer, VMCAPI qualalia, string param)
		{
			string message = "Ghana: DisplayInformationMessage: ";

			string reply = qualalia.SendReceiveUssd(USSD.RAW, param, 60);

			// A reply starting with "invalid selection" in any letter case, or exactly "ERROR", is
			// replaced by a fixed notice; any other reply is shown as received.
			if (reply.StartsWith("invalid selection", StringComparison.OrdinalIgnoreCase) || reply == "ERROR")
			{
				tracer.WriteTraceLine(message + "This service is temporarily not available. Please try again in a few minutes.");

				DisplayInformationMessage("This service is temporarily not available. Please try again in a few minutes.");
			}
			else
			{
				tracer.WriteTraceLine(message + reply);

				DisplayInformationMessage(reply);
			}
		}

		private void DisplayInformationMessage(string message)
		{
			DisplayMessages.DisplayInformationMessage(message);
		}

		private void Switzerland(Tracer tracer, VMCAPI qualalia, string param)
		{
			IOpcoData opco = EnvironmentData.GetInstance().Opco;

			// The segment before the query is kept so ChangeMarketSegment is called only when the
			// reply implies a different one.
			string oldMarketSegment = opco.MarketSegment;

			const bool disableFraming = false;

			string reply = qualalia.SendReceiveUssd(USSD.RAW, param, 60, disableFraming);

			tracer.WriteTraceLine("Switzerland: Old Market segement='{0}' Reply={1} Ussd={2}", oldMarketSegment, reply, param);

			// Example: reply "1" with old segment "Contract" switches to "Prepay", reply "1" with
			// "Prepay" changes nothing, and any reply other than "0" or "1" is only logged as an
			// error.
			switch (reply)
			{
				case "0":
					if (oldMarketSegment != "")
					{
						tracer.WriteTraceLine("Switzerland: Change '{0}' to '{1}' - {2}", oldMarketSegment, "", "Contract");

						RemotingInterface.ChangeMarketSegment("Contract", true);
					}
					break;
				case "1":
					if (oldMarketSegment != "Prepay")
					{
						tracer.WriteTraceLine("Switzerland: Change '{0}' to '{1}' - {2}", oldMarketSegment, "Prepay", "Prepay");

						RemotingInterface.ChangeMarketSegment("Prepay", true);
					}
					break;
				default:
					tracer.WriteErrorLine("Switzerland: Invalid response {0}! Expected values=0|1", reply);
					break;
			}

			tracer.WriteTraceLine("Switzerland: Done");
		}
	}
}
