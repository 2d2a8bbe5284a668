/*
 * Runs SIM card requests against the device as XML POST commands to a fixed URL. All public calls
 * share one lock, so requests from different threads never overlap. GetSimData fetches and
 * converts the SIM status. ExecutePinOperation sends only PIN entry, and
 * WaitingForResultExecutingOperation then polls the device's news until that PIN result is known.
 */
using System;
using System.Diagnostics;
using System.Threading;

using CommonObjects.Level0;
using Galrotro.Jalnetia.Contracts;
using Galrotro.Jalnetia.Quickstartsdk.Internal;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
	class GalrotroQsSimHandler : IRndisSimHandler
	{
		private string deviceUrl;
		private object lockObject;

		public GalrotroQsSimHandler(string url)
		{
			this.deviceUrl = url;
			this.lockObject = new object();
		}

		#region IRndisSimHandler Members

		/// <summary>
		/// Only PinValidation sends a request; any other operation leaves the response null and
		/// returns false. True means only that the device accepted the request, and the PIN result
		/// must be read afterwards with WaitingForResultExecutingOperation.
		/// </summary>
		public bool ExecutePinOperation(PinOperationType op, string currentPin, string newPin, string puk)
		{
			lock (this.lockObject)
			{
				object response = null;

				if (op == PinOperationType.PinValidation)
				{
					string request = CommonFunctions.GetRequestString(currentPin, string.Empty, string.Empty, string.Empty, typeof(VfQuickStartSIMRequestEnterPIN));
					response = CommonFunctions.SendPostCommand(this.deviceUrl, request, typeof(QuickStartSIMResponseEnterPIN));
				}

				if (response == null)
				{
					return false;
				}

				if (!(response is QuickStartSIMResponseEnterPIN))
				{
					Logger.Log(TraceLevel.Error, "XML serializer error.");
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Returns null when the device gives no reply or the reply is not of the expected type;
		/// otherwise it returns the reply converted to QsSimData.
		/// </summary>
		public QsSimData GetSimData()
		{
			lock ( this.lockObject )
			{
				VfQuickStartSIMResponseSelect retVal = null;

				string request = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty, typeof(VfQuickStartSimRequestSelect));
				object response = CommonFunctions.SendPostCommand(this.deviceUrl, request, typeof(VfQuickStartSIMResponseSelect));

				if (response == null)
				{
					return null;
				}

				if (response is VfQuickStartSIMResponseSelect)
				{
					retVal = response as VfQuickStartSIMResponseSelect;
				}
				else
				{
					Logger.Log(TraceLevel.Error, "XML serializer error.");
					return null;
				}

				return retVal.Convert();
			}
		}

		/// <summary>
		/// Polls at most 10 times with 200 ms sleeps between attempts, so it waits about two
		/// seconds plus request time before logging a timeout. A missing or wrong-typed reply ends
		/// polling at once, with no timeout message.
		/// </summary>
		public void WaitingForResultExecutingOperation(PinOperationType op)
		{
			lock (this.lockObject)
			{
				VfQuickStartNewsResponseSelect retVal = null;
				object response = null;

				string request = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty, typeof(VfQuickStartNewsRequestSelect));

				for (int attemps = 0; attemps < 10; attemps++)
				{
					response = CommonFunctions.SendPostCommand(this.deviceUrl, request, typeof(VfQuickStartNewsResponseSelect));

					if ( response == null )
					{
						return;
					}

					if (response is VfQuickStartNewsResponseSelect)
					{
						retVal = (response as VfQuickStartNewsResponseSelect);

						// Only a PinValidation result ends polling early; for any other operation
						// every attempt is used and the method ends with the timeout message.
						if (op == PinOperationType.PinValidation &&
							retVal.News.Response.Select.SIM.PINEnterResult == QuickStartOperationalResults.Success)
						{
							Logger.Log(TraceLevel.Error, string.Format("GalrotroQsSimHandler.WaitingForResultExecutingOperation() Operation {0} has exited with result Success.", op));

							// The results reset request clears the reported PIN result once it has
							// been read; its reply is not checked.
							request = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty, typeof(VfQuickStartResultsRequestReset));
							CommonFunctions.SendPostCommand(this.deviceUrl, request, typeof(VfQuickStartResultsResponseReset));
							return;
						}

						if (op == PinOperationType.PinValidation &&
							retVal.News.Response.Select.SIM.PINEnterResult == QuickStartOperationalResults.Failed)
						{
							Logger.Log(TraceLevel.Error, string.Format("GalrotroQsSimHandler.WaitingForResultExecutingOperation() Operation {0} has exited with result Failed.", op));

							request = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty, typeof(VfQuickStartResultsRequestReset));
							CommonFunctions.SendPostCommand(this.deviceUrl, request, typeof(VfQuickStartResultsResponseReset));
							return;
						}
					}
					else
					{
						Logger.Log(TraceLevel.Error, "XML serializer error.");
						return;
					}

					Thread.Sleep(200);
				}

				Logger.Log(TraceLevel.Error, string.Format("GalrotroQsSimHandler.WaitingForResultExecutingOperation() Operation {0} has exited with time out.", op));
			}
		}
		/// <summary>
		/// The setter ignores the value because no request built here carries a token.
		/// </summary>
		public string Token
		{
			set 
			{ }
		}

		#endregion
	}
}
