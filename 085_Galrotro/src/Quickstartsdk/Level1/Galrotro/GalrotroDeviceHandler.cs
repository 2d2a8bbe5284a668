/*
 * Talks to a device by posting XML request bodies to a single URL. A reply is accepted only when
 * it deserializes to the response type expected for that request; a null reply or one of another
 * type is logged and becomes null or false. Every method that posts does so inside a lock on one
 * shared object, so calls on one handler reach the device one at a time. ExecuteDeviceOperation
 * only sends commands, and WaitingForResultExecutingOperation then polls the news request for a
 * connect or disconnect outcome. SelectProfile reads profiles through QueryProfiles and switches
 * through SetCurrentProfile, which are two separately locked calls, and no security token is used.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Xml.Serialization;
using CommonObjects.Level0;
using Quickstartsdk.Level0;
using Galrotro.Jalnetia.Contracts;
using Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi;

namespace Quickstartsdk.Level1.Galrotro
{
	/// <summary>
	/// Encapsulates access to the device via galrotro API. (HTTP(S) protocol with XML data exchange format.)
	/// </summary>
	internal class GalrotroDeviceHandler : IRndisDeviceHandler
	{
		/// <summary>
		/// Every request goes to this one URL; calls differ only in the body that GetRequestString
		/// builds from the request type and arguments.
		/// </summary>
		private readonly String deviceUrl;
		/// <summary>
		/// Passed to the device-info response's Convert, so the returned data is built for this
		/// device.
		/// </summary>
		private readonly QsDevice supportedDevice;
		/// <summary>
		/// Shared by every posting method so that one request-and-reply exchange on this handler
		/// finishes before the next one starts.
		/// </summary>
		private readonly Object lockObject;

		internal GalrotroDeviceHandler(String url, QsDevice device)
		{
			deviceUrl = url;
			supportedDevice = device;
			lockObject = new Object();
		}

		public string Token
		{
			// Any attempt to set a token on this handler throws NotSupportedException.
			set { throw new NotSupportedException(); }
		}

		public QuickStartDeviceData GetQuickStartDeviceInfo()
		{
			lock (lockObject)
			{
				VfQuickStartDeviceResponseSelect response = null;
				// No values are passed in the four string slots; only the request type is given.
				var request = CommonFunctions.GetRequestString(String.Empty, String.Empty, String.Empty, String.Empty, typeof(VfQuickStartDeviceRequestSelect));
				Object responseObj = CommonFunctions.SendPostCommand(deviceUrl, request, typeof(VfQuickStartDeviceResponseSelect));

				if (responseObj == null)
				{
					Logger.Log(TraceLevel.Error, "GalrotroDeviceHandler.GetQuickStartDeviceInfo: response object is null.");
					return null;
				}
				// A non-null reply of any other type is reported as a serializer error rather than
				// as a missing reply.
				if (responseObj is VfQuickStartDeviceResponseSelect)
				{
					response = responseObj as VfQuickStartDeviceResponseSelect;
				}
				else
				{
					Logger.Log(TraceLevel.Error, "GalrotroDeviceHandler.GetQuickStartDeviceInfo: XML serializer error.");
					return null;
				}

				return response.Convert(supportedDevice);
			}
		}

		public bool ExecuteDeviceOperation(DeviceOperation operation)
		{
			lock (lockObject)
			{
				Logger.Log(TraceLevel.Info, String.Format("GalrotroDeviceHandler.ExecuteDeviceOperation({0}): start executing operation.", operation));

				String request;
				Object responseObj;

				// Each branch pairs its request type with its own response type and fails on a
				// null or mismatched reply. An operation value with no branch here sends nothing
				// and falls through to return true.
				if (operation == DeviceOperation.Connect)
				{
					request = CommonFunctions.GetRequestString(String.Empty, String.Empty, String.Empty, String.Empty, typeof(VfQuickStartDeviceRequestConnect));
					responseObj = CommonFunctions.SendPostCommand(deviceUrl, request, typeof(QuickStartDeviceResponseConnect));
					if (responseObj == null)
					{
						Logger.Log(TraceLevel.Error, String.Format("GalrotroDeviceHandler.ExecuteDeviceOperation({0}). Response is null.", operation));
						return false;
					}
					if (!(responseObj is QuickStartDeviceResponseConnect))
					{
						Logger.Log(TraceLevel.Error, String.Format("GalrotroDeviceHandler.ExecuteDeviceOperation({0}). XML serializer error.", operation));
						return false;
					}
				}
				else if (operation == DeviceOperation.Disconnect)
				{
					request = CommonFunctions.GetRequestString(String.Empty, String.Empty, String.Empty, String.Empty, typeof(VfQuickStartDeviceRequestDisconnect));
					responseObj = CommonFunctions.SendPostCommand(deviceUrl, request, typeof(QuickStartDeviceResponseDisconnect));
					if (responseObj == null)
					{
						Logger.Log(TraceLevel.Error, String.Format("GalrotroDeviceHandler.ExecuteDeviceOperation({0}). Response is null.", operation));
						return false;
					}
					if (!(responseObj is QuickStartDeviceResponseDisconnect))
					{
						Logger.Log(TraceLevel.Error, String.Format("GalrotroDeviceHandler.ExecuteDeviceOperation({0}). XML serializer error.", operation));
						return false;
					}
				}
				else if (operation == DeviceOperation.Reboot)
				{
					request = CommonFunctions.GetRequestString(String.Empty, String.Empty, String.Empty, String.Empty, typeof(VfQuickStartDeviceRequestReboot));
					responseObj = CommonFunctions.SendPostCommand(deviceUrl, request, typeof(QuickStartDeviceResponseReboot));
					if (responseObj == null)
					{
						Logger.Log(TraceLevel.Error, String.Format("GalrotroDeviceHandler.ExecuteDeviceOperation({0}). Response is null.", operation));
						return false;
					}
					if (!(responseObj is QuickStartDeviceResponseReboot))
					{
						Logger.Log(TraceLevel.Error, String.Format("GalrotroDeviceHandler.ExecuteDeviceOperation({0}). XML serializer error.", operation));
						return false;
					}
				}
				else if (operation == DeviceOperation.ResetDataCounters)
				{
					request = CommonFunctions.GetRequestString(String.Empty, String.Empty, String.Empty, String.Empty, typeof(VfQuickStartDeviceRequestResetDataCounters));
					responseObj = CommonFunctions.SendPostCommand(deviceUrl, request, typeof(QuickStartDeviceResponseResetDataCounters));
					if (responseObj == null)
					{
						Logger.Log(TraceLevel.Error, String.Format("GalrotroDeviceHandler.ExecuteDeviceOperation({0}). Response is null.", operation));
						return false;
					}
					if (!(responseObj is QuickStartDeviceResponseResetDataCounters))
					{
						Logger.Log(TraceLevel.Error, String.Format("GalrotroDeviceHandler.ExecuteDeviceOperation({0}). XML serializer error.", operation));
						return false;
					}
				}

				// True means only that the device's reply had the expected type; the outcome of a
				// connect or disconnect is read afterwards through
				// WaitingForResultExecutingOperation.
				return true;
			}
		}

		/// <param name="op">operation to wait for result</param>
		public void WaitingForResultExecutingOperation(DeviceOperation op)
		{
			// Polls the news request until the connection result for op reads Success or Failed.
			// Only Connect and Disconnect are checked, so any other op always runs every poll and
			// ends in the time-out log. A null reply ends the wait silently, and a reply of
			// another type ends it with an error entry; neither of these sends the reset.
			lock (lockObject)
			{
				VfQuickStartNewsResponseSelect response = null;
				Object responseObj = null;
				var request = CommonFunctions.GetRequestString(String.Empty, String.Empty, String.Empty, String.Empty, typeof(VfQuickStartNewsRequestSelect));
				// Worked example: if the result never settles, the loop posts ten requests and
				// sleeps ten times for 200 ms, at least two seconds, before logging the time-out.
				for (int i = 0; i < 10; i++)
				{
					responseObj = CommonFunctions.SendPostCommand(deviceUrl, request, typeof(VfQuickStartNewsResponseSelect));
					if (responseObj == null)
						return;

					if (responseObj is VfQuickStartNewsResponseSelect)
					{
						response = responseObj as VfQuickStartNewsResponseSelect;
						if (op == DeviceOperation.Connect && response.News.Response.Select.Connection.ConnectResult == QuickStartOperationalResults.Success)
						{
							Logger.Log(TraceLevel.Info, String.Format("GalrotroDeviceHandler.WaitingForResultExecutingOperation() Operation {0} has exited with result Success.", op));
							// Once an outcome is seen, a results-reset request is posted before
							// returning. Its reply is not inspected, and reassigning request does
							// no harm because the method returns right after.
							request = CommonFunctions.GetRequestString(String.Empty, String.Empty, String.Empty, String.Empty, typeof(VfQuickStartResultsRequestReset));
							CommonFunctions.SendPostCommand(deviceUrl, request, typeof(VfQuickStartResultsResponseReset));
							return;
						}
						if (op == DeviceOperation.Connect && response.News.Response.Select.Connection.ConnectResult == QuickStartOperationalResults.Failed)
						{
							Logger.Log(TraceLevel.Info, String.Format("GalrotroDeviceHandler.WaitingForResultExecutingOperation() Operation {0} has exited with result Failed.", op));
							request = CommonFunctions.GetRequestString(String.Empty, String.Empty, String.Empty, String.Empty, typeof(VfQuickStartResultsRequestReset));
							CommonFunctions.SendPostCommand(deviceUrl, request, typeof(VfQuickStartResultsResponseReset));
							return;
						}
						if (op == DeviceOperation.Disconnect && response.News.Response.Select.Connection.DisconnectResult == QuickStartOperationalResults.Success)
						{
							Logger.Log(TraceLevel.Info, String.Format("GalrotroDeviceHandler.WaitingForResultExecutingOperation() Operation {0} has exited with result Success.", op));
							request = CommonFunctions.GetRequestString(String.Empty, String.Empty, String.Empty, String.Empty, typeof(VfQuickStartResultsRequestReset));
							CommonFunctions.SendPostCommand(deviceUrl, request, typeof(VfQuickStartResultsResponseReset));
							return;
						}
						if (op == DeviceOperation.Disconnect && response.News.Response.Select.Connection.DisconnectResult == QuickStartOperationalResults.Failed)
						{
							Logger.Log(TraceLevel.Info, String.Format("GalrotroDeviceHandler.WaitingForResultExecutingOperation() Operation {0} has exited with result Failed.", op));
							request = CommonFunctions.GetRequestString(String.Empty, String.Empty, String.Empty, String.Empty, typeof(VfQuickStartResultsRequestReset));
							CommonFunctions.SendPostCommand(deviceUrl, request, typeof(VfQuickStartResultsResponseReset));
							return;
						}
					}
					else
					{
						Logger.Log(TraceLevel.Error, "XML serializer error.");
						return;
					}
					System.Threading.Thread.Sleep(200);
				}

				// Reached only when no poll matched; the method returns normally, so callers
				// cannot tell a time-out from a finished operation.
				Logger.Log(TraceLevel.Error, String.Format("GalrotroDeviceHandler.WaitingForResultExecutingOperation() Operation {0} has exited with time out.", op));
			}
		}

		#region USSD

		public bool SendUssd(string ussdCommand)
		{
			lock (lockObject)
			{
				VfQuickStartUssdResponseSend response = null;
				// The USSD command fills the first value slot of the request.
				var request = CommonFunctions.GetRequestString(ussdCommand, String.Empty, String.Empty, String.Empty, typeof(VfUssdRequestSend));
				Object responseObj = CommonFunctions.SendPostCommand(deviceUrl, request, typeof(VfQuickStartUssdResponseSend));
				if (responseObj == null)
				{
					Logger.Log(TraceLevel.Error, "GalrotroDeviceHandler.SendUssd(). Response object is null.");
					return false;
				}
				// Any reply of the expected type counts as success; its content is not examined.
				if (responseObj is VfQuickStartUssdResponseSend)
				{
					response = responseObj as VfQuickStartUssdResponseSend;
					if (response != null)
					{
						return true;
					}
					return false;
				}
				Logger.Log(TraceLevel.Error, "GalrotroDeviceHandler.SendUssd(). XML serializer error.");
				return false;
			}
		}

		/// <summary>
		/// No request is sent, so calling this has no effect on the device.
		/// </summary>
		public void ReleaseUssdSession()
		{
		}

		public string GetUssdResponse()
		{
			lock (lockObject)
			{
				VfQuickStartUssdResponseSend response = null;
				// The select request's reply is deserialized as the same type SendUssd expects,
				// and the text is taken from its USSD.Response.Select.Message.
				var request = CommonFunctions.GetRequestString(String.Empty, String.Empty, String.Empty, String.Empty, typeof(VfUssdRequestSelect));
				Object responseObj = CommonFunctions.SendPostCommand(deviceUrl, request, typeof(VfQuickStartUssdResponseSend));
				if (responseObj == null)
				{
					Logger.Log(TraceLevel.Error, "GalrotroDeviceHandler.GetUssdResponse(). Response object is null.");
					return null;
				}
					if (responseObj is VfQuickStartUssdResponseSend)
					{
						response = responseObj as VfQuickStartUssdResponseSend;
					return response.USSD.Response.Select.Message;
					}
				Logger.Log(TraceLevel.Error, "GalrotroDeviceHandler.GetUssdResponse(). XML serializer error.");
				return null;
			}
		}
		#endregion

		public String GetSecurityToken()
		{
			// Returns an empty string without contacting the device.
			return String.Empty;
		}

		public List<QsProfile> QueryProfiles()
		{
			lock (lockObject)
			{
				VfQuickStartProfilesResponseSelect response = null;
				var request =
					CommonFunctions.GetRequestString(String.Empty, String.Empty, String.Empty, String.Empty, typeof(VfQuickStartProfilesRequestSelect));

				// Returns the device's profile list as deserialized, or null on a missing or
				// mistyped reply.
				Object responseObj = CommonFunctions.SendPostCommand(deviceUrl, request, typeof(VfQuickStartProfilesResponseSelect));
				if (responseObj == null)
				{
					Logger.Log(TraceLevel.Error, "GalrotroDeviceHandler.GetRndisDeviceInfo(). Response object is null.");
					return null;
				}
				if (responseObj is VfQuickStartProfilesResponseSelect)
				{
					response = responseObj as VfQuickStartProfilesResponseSelect;
					return response.profiles.Response.Select.profile;
				}
				Logger.Log(TraceLevel.Error, "GalrotroDeviceHandler.GetRndisDeviceInfo(). XML serializer error.");
				return null;
			}
		}

		/// <summary>
		/// Walks the profiles in list order, comparing APNs with apn and jalnetiaProfile.Apn
		/// case-insensitively. A current profile that matches ends the search with nothing changed;
		/// otherwise the first profile matching either value is made current through
		/// SetCurrentProfile. Example: profile A (APN "web", not current) comes before B (APN
		/// "web", current) and apn is "WEB"; A matches first and is made current. Either argument
		/// may be null or empty.
		/// </summary>
		public Boolean SelectProfile(string apn, IJalnetiaProfile jalnetiaProfile)
		{
			int defProfileId = 0;
			var found = false;
			List<QsProfile> profiles = QueryProfiles();
			if (profiles == null)
			{
				// A failed query becomes an empty list, so nothing matches and the method still
				// returns true.
				profiles = new List<QsProfile>();
			}

			foreach (QsProfile profile in profiles)
			{
				if (profile.IsCurrent == QsProfileDefault.True)
				{
					// APNs are compared case-insensitively; a non-empty apn argument is tried
					// before the APN of jalnetiaProfile.
					if (!String.IsNullOrEmpty(apn) && profile.APN.ToLower().Equals(apn.ToLower()))
					{
						return true;
					}
					if (!ReferenceEquals(jalnetiaProfile, null) && !String.IsNullOrEmpty(jalnetiaProfile.Apn) &&
						jalnetiaProfile.Apn.ToLower().Equals(profile.APN.ToLower()))
					{
						return true;
					}
				}

				if (!String.IsNullOrEmpty(apn) &&
					profile.APN.ToLower().Equals(apn.ToLower()))
				{
					defProfileId = profile.id;
					found = true;
					break;
				}
				if (!ReferenceEquals(jalnetiaProfile, null) && !String.IsNullOrEmpty(jalnetiaProfile.Apn) &&
					jalnetiaProfile.Apn.ToLower().Equals(profile.APN.ToLower()))
				{
					defProfileId = profile.id;
					found = true;
					break;
				}
			}

			if (found)
			{
				SetCurrentProfile(defProfileId);
				// The log shows the apn argument, which may be empty when the match came from
				// jalnetiaProfile.
				Logger.Log(TraceLevel.Info, String.Format("GalrotroDeviceHandler.SetCurrentProfile(). Profile is set to {0}.", apn));
			}

			// True is returned whether or not a profile matched and whether or not the update's
			// reply was accepted.
			return true;
		}

		/// <summary>
		/// Posts an update carrying the profile id in the first slot, and failures are only logged.
		/// A null reply writes both error entries, because null also fails the type test.
		/// </summary>
		private void SetCurrentProfile(Int32 id)
		{
			lock (lockObject)
			{
				var request = CommonFunctions.GetRequestString(id,
					String.Empty, String.Empty, String.Empty, typeof (VfQuickStartProfilesRequestUpdate));

				Object responseObj = CommonFunctions.SendPostCommand(deviceUrl, request, typeof(VfQuickStartProfilesResponseUpdate));
				if (responseObj == null)
				{
					Logger.Log(TraceLevel.Error, "GalrotroDeviceHandler.SetCurrentProfile(). Response object is null.");
				}
				if (!(responseObj is VfQuickStartProfilesResponseUpdate))
				{
					Logger.Log(TraceLevel.Error, "GalrotroDeviceHandler.SetCurrentProfile(). XML serializer error.");
				}
			}
		}

		/// <summary>
		/// Returns a list holding NewSmsArrived when the news reply has NewSms set to Yes and its
		/// SmsMessage Capacity is above zero. It returns an empty list when NewSms is Yes but that
		/// test fails. It returns null for a missing reply, a mistyped reply, or a NewSms value
		/// other than Yes.
		/// </summary>
		public List<QsNewsEvent> QueryNewEvent()
		{
			lock (lockObject)
			{
				VfQuickStartNewsResponseSelect response = null;
				Object responseObj = null;
				var request = CommonFunctions.GetRequestString(String.Empty, String.Empty, String.Empty, String.Empty, typeof(VfQuickStartNewsRequestSelect));
				responseObj = CommonFunctions.SendPostCommand(deviceUrl, request, typeof(VfQuickStartNewsResponseSelect));
				if (responseObj == null)
					return null;

				if (responseObj is VfQuickStartNewsResponseSelect)
				{
					response = responseObj as VfQuickStartNewsResponseSelect;

					if (response.News.Response.Select.Sms.NewSms == QuickStartYesNo.Yes)
					{
						var events = new List<QsNewsEvent>();
						if (response.News.Response.Select.Sms.SmsMessage.Capacity > 0)
						{
							events.Add(QsNewsEvent.NewSmsArrived);
						}
						return events;
					}
				}
			}
			// Shared null result for a mistyped reply and for a NewSms value other than Yes,
			// returned after the lock is released.
			return null;
		}
	}
}
