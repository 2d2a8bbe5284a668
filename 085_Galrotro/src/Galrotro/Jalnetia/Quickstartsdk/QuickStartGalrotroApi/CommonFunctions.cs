/*
 * Builds XML request bodies for a fixed set of request types, posts text to a URL over HTTP and
 * turns the XML reply back into an object. GetRequestString returns the serialized request as a
 * string, and SendPostCommand sends a string body and hands the reply text to GetResponseObject
 * for deserialization into the caller's expected type. GetRequestString and SendPostCommand share
 * one lock, so request building and network calls from different threads run one at a time. Build
 * and parse failures are logged and come back as null, while errors during the HTTP exchange
 * itself propagate to the caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Threading;
using Quickstartsdk.Level0;
using System.Net;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
	static class CommonFunctions
	{
		/// <summary>
		/// Shared by SendPostCommand and GetRequestString; while one thread waits up to the
		/// 60-second timeout on a post, every other caller of either method blocks.
		/// </summary>
		private static Object informationLock = new Object();

		#region COMMON FUNCTIONS
		/// <summary>
		/// Posts postData as UTF-8 text and returns the reply deserialized as typeOfResponse, or
		/// null if the reply cannot be parsed. There is no catch here, so timeouts and HTTP errors
		/// from GetRequestStream or GetResponse escape to the caller; the lock is still released
		/// because the lock statement exits on exceptions.
		/// </summary>
		internal static Object SendPostCommand(string url, string postData,
			Type typeOfResponse)
		{
			lock (informationLock)
			{
				Stream responseStream = null;
				StreamReader streamReader = null;
					CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Info,
						"SendPostCommand-start: url=" + url +
						"; typeOfResponse=" + typeOfResponse);
					System.Net.WebRequest req = System.Net.WebRequest.Create(url);
					req.Method = "POST";
					req.Timeout = 60 * 1000; // 60 seconds
					// ContentLength must be the byte count, not the character count: a
					// one-character body "é" encodes to 2 bytes, so the header says 2.
					byte[] sentData = Encoding.UTF8.GetBytes(postData);
					req.ContentType = "text";
					req.ContentLength = sentData.Length;
					Stream sendStream = req.GetRequestStream();
					sendStream.Write(sentData, 0, sentData.Length);
					sendStream.Close();

					// Blocks until the server answers or the timeout set above expires.
					System.Net.WebResponse response = req.GetResponse();
					if (response != null)
					{
						responseStream = response.GetResponseStream();
						streamReader = new StreamReader(responseStream);
						string responseString = streamReader.ReadToEnd();
						
						responseStream.Close();
						CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Info,
							"SendPostCommand-stop: url=" + url +
							"; typeOfResponse=" + typeOfResponse);
						// Parse failures inside GetResponseObject are logged there and yield null,
						// so a null result here means either an unparsable reply or no response.
						return GetResponseObject(responseString, typeOfResponse);
					}
					else
					{
						CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Error,
							"GalvorioRndisSimHandler.SendPostCommand(). Response streem is null.");

						CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Info,
							"SendPostCommand-stop: url=" + url +
							"; typeOfResponse=" + typeOfResponse);
						return null;
					}
			}
		}


		/// <summary>
		/// Encodes the text as UTF-8 into a MemoryStream and deserializes it with an XmlSerializer
		/// for the given type. Any exception, such as malformed XML or a root element that does not
		/// match the type, is logged and turned into null, so callers get no exception from this
		/// method.
		/// </summary>
		public static object GetResponseObject(string responseString, Type type)
		{
			MemoryStream responseStream = null;
			try
			{
				responseStream = new MemoryStream();
				byte[] arrayResponseMessage = Encoding.UTF8.GetBytes(responseString);
				responseStream.Write(arrayResponseMessage, 0, arrayResponseMessage.Length);
				// Rewinds to the start; after Write the position is at the end and Deserialize
				// would find no data.
				responseStream.Position = 0;
				XmlSerializer serializer = new XmlSerializer(type);
				Object obj = serializer.Deserialize(responseStream);
				responseStream.Close();

				return obj;
			}
			catch (Exception ex)
			{
				CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Error,
					ex.ToString());
				if (responseStream != null)
					responseStream.Close();
				return null;
			}
		}

		/// <summary>
		/// Picks the request class equal to requestType, fills it from the loosely typed parameters
		/// and returns its XML text. param4 is never read. If requestType matches no branch the
		/// stream stays empty and the result is an empty string; any exception, including a bad
		/// cast of a parameter, is logged and returns null.
		/// </summary>
		public static string GetRequestString(Object param1, Object param2, string param3, string param4, Type requestType)
		{
			lock (informationLock)
			{
				string requestString = string.Empty;
				Stream stream = null;
				StreamReader streamReader = null;
				try
				{
					stream = new MemoryStream();
					if (requestType == typeof(VfQuickStartDeviceRequestSelect))
					{
						VfQuickStartDeviceRequestSelect obj =
							new VfQuickStartDeviceRequestSelect();
						XmlSerializer serializer = new XmlSerializer(typeof(VfQuickStartDeviceRequestSelect));
						serializer.Serialize(stream, obj);
					}

					if (requestType == typeof(VfQuickStartDeviceRequestConnect))
					{
						VfQuickStartDeviceRequestConnect obj =
							new VfQuickStartDeviceRequestConnect();
						XmlSerializer serializer = new XmlSerializer(typeof(VfQuickStartDeviceRequestConnect));
						serializer.Serialize(stream, obj);
					}

					if (requestType == typeof(VfQuickStartDeviceRequestDisconnect))
					{
						VfQuickStartDeviceRequestDisconnect obj =
							new VfQuickStartDeviceRequestDisconnect();
						XmlSerializer serializer = new XmlSerializer(typeof(VfQuickStartDeviceRequestDisconnect));
						serializer.Serialize(stream, obj);
					}
					else if (requestType == typeof(VfQuickStartSimRequestSelect))
					{
						VfQuickStartSimRequestSelect obj =
							new VfQuickStartSimRequestSelect();
						XmlSerializer serializer = new XmlSerializer(typeof(VfQuickStartSimRequestSelect));
						serializer.Serialize(stream, obj);
					}
					else if (requestType == typeof(VfQuickStartCurrentNetworkRequestSelect))
					{
						VfQuickStartCurrentNetworkRequestSelect obj =
							new VfQuickStartCurrentNetworkRequestSelect();
						XmlSerializer serializer = new XmlSerializer(typeof(VfQuickStartCurrentNetworkRequestSelect));
						serializer.Serialize(stream, obj);
					}
					else if (requestType == typeof(VfQuickStartSIMRequestEnterPIN))
					{
						VfQuickStartSIMRequestEnterPIN obj =
							new VfQuickStartSIMRequestEnterPIN();
						// The nested sim, Request and EnterPIN objects are created explicitly
						// because the PIN is assigned through them; param1 must be a string or the
						// PIN is serialized as null.
						obj.sim = new QuickStartSIM();
						obj.sim.Request = new QuickStartSIMRequest();
						obj.sim.Request.EnterPIN = new QuickStartSIMRequestEnterPIN();
						obj.sim.Request.EnterPIN.PIN = param1 as string;
						XmlSerializer serializer = new XmlSerializer(typeof(VfQuickStartSIMRequestEnterPIN));
						serializer.Serialize(stream, obj);
					}
					else if (requestType == typeof(VfQuickStartSIMRequestEnterPUK))
					{
						VfQuickStartSIMRequestEnterPUK obj =
							new VfQuickStartSIMRequestEnterPUK();
						obj.sim = new QuickStartSIM();
						obj.sim.Request = new QuickStartSIMRequest();
                        obj.sim.Request.EnterPUK = new QuickStartSIMRequestEnterPUK();
						obj.sim.Request.EnterPUK.PIN = param1 as string;
                        // The PIN comes from param1 but the PUK from param3, so callers must pass
                        // the PUK in the third position, not the second.
                        obj.sim.Request.EnterPUK.PUK = param3;							
						XmlSerializer serializer = new XmlSerializer(typeof(VfQuickStartSIMRequestEnterPUK));
						serializer.Serialize(stream, obj);
					}
					else if (requestType == typeof(VfQuickStartSIMRequestChangePIN))
					{
						VfQuickStartSIMRequestChangePIN obj =
							new VfQuickStartSIMRequestChangePIN();
						obj.sim = new QuickStartSIM();
						obj.sim.Request = new QuickStartSIMRequest();
						obj.sim.Request.ChangePIN =
							new QuickStartSIMRequestChangePIN();
						obj.sim.Request.ChangePIN.CurrentPIN =
							param1 as string;
						obj.sim.Request.ChangePIN.NewPIN =
							param2 as string;
						XmlSerializer serializer = new XmlSerializer(typeof(VfQuickStartSIMRequestChangePIN));
						serializer.Serialize(stream, obj);
					}
					else if (requestType == typeof(VfQuickStartSIMRequestChangePINOperationalState))
					{
						VfQuickStartSIMRequestChangePINOperationalState obj =
							new VfQuickStartSIMRequestChangePINOperationalState();
						obj.sim = new QuickStartSIM();
						obj.sim.Request = new QuickStartSIMRequest();
						obj.sim.Request.PinOperationaState =
							new QuickStartSIMRequestChangePINOperationalState();
						obj.sim.Request.PinOperationaState.CurrentPIN = param1 as string;
						// param2 arrives as object and is unboxed to PinOpState; a null or
						// mismatched boxed value throws here and the catch below returns null.
						obj.sim.Request.PinOperationaState.PinOperationaState = (PinOpState)param2;
						XmlSerializer serializer = new XmlSerializer(typeof(VfQuickStartSIMRequestChangePINOperationalState));
						serializer.Serialize(stream, obj);
					}
					else if (requestType == typeof(VfQuickStartNewsRequestSelect))
					{
						VfQuickStartNewsRequestSelect obj =
							new VfQuickStartNewsRequestSelect();
						obj.news = new QuickStartNews();
						obj.news.Request = new QuickStartNewsRequest();
						obj.news.Request.Select = new QuickStartNewsRequestSelect();
						XmlSerializer serializer = new XmlSerializer(typeof(VfQuickStartNewsRequestSelect));
						serializer.Serialize(stream, obj);
					}
					else if (requestType == typeof(VfQuickStartResultsRequestReset))
					{
						VfQuickStartResultsRequestReset obj =
							new VfQuickStartResultsRequestReset();
						obj.news = new QuickStartResults();
						obj.news.Request = new QuickStartResultsRequest();
						obj.news.Request.Reset = new QuickStartResultsRequestReset();
						XmlSerializer serializer = new XmlSerializer(typeof(VfQuickStartResultsRequestReset));
						serializer.Serialize(stream, obj);
					}
					else if (requestType == typeof(VfQuickStartProfilesRequestSelect))
					{
						VfQuickStartProfilesRequestSelect obj =
							new VfQuickStartProfilesRequestSelect();
						XmlSerializer serializer = new XmlSerializer(typeof(VfQuickStartProfilesRequestSelect));
						serializer.Serialize(stream, obj);
					}
					else if (requestType == typeof(VfQuickStartProfilesRequestUpdate))
					{
						VfQuickStartProfilesRequestUpdate obj =
							new VfQuickStartProfilesRequestUpdate();

						// Unlike the SIM branches, this writes straight into the nested profile
						// object, so it depends on the constructor having built that path; param1
						// must be a boxed int, since a null or other type throws and leads to a
						// null result.
						obj.profiles.Request.Update.profile.id = (int)param1;
						obj.profiles.Request.Update.profile.IsCurrent = QsBool.True;
						XmlSerializer serializer = new XmlSerializer(typeof(VfQuickStartProfilesRequestUpdate));
						serializer.Serialize(stream, obj);
					}
					else if (requestType == typeof(VfQuickStartGetSmsList))
					{
						VfQuickStartGetSmsList obj =
							new VfQuickStartGetSmsList();
						XmlSerializer serializer = new XmlSerializer(typeof(VfQuickStartGetSmsList));
						serializer.Serialize(stream, obj);
					}
					else if (requestType == typeof(VfQuickStartSMSRequestUpdate))
					{
						VfQuickStartSMSRequestUpdate obj =
							new VfQuickStartSMSRequestUpdate();
						obj.sms.Request.Update.ServiceCenter = param1 as string;
						XmlSerializer serializer = new XmlSerializer(typeof(VfQuickStartSMSRequestUpdate));
						serializer.Serialize(stream, obj);
					}
					else if (requestType == typeof(VfQuickStartSMSRequestDelete))
					{
						VfQuickStartSMSRequestDelete obj =
							new VfQuickStartSMSRequestDelete();
						// param1 must be a string array; anything else makes listIds null and the
						// foreach throws, which the catch turns into null.
						string[] listIds = param1 as string[];
						List<QsSmsMessage> lista = new List<QsSmsMessage>();
						foreach(string id in listIds)
						{
							QsSmsMessage newMessage = new QsSmsMessage();
							try
							{
								// An id that does not parse is ignored and the message keeps
								// whatever id its constructor gave it, so {"3","x"} still yields
								// two entries, the first with id 3.
								newMessage.id = Int32.Parse(id);
							}
							catch { }

							lista.Add(newMessage);
						}
						obj.sms.Request.Delete.SmsMessage = lista;

						XmlSerializer serializer = new XmlSerializer(typeof(VfQuickStartSMSRequestDelete));
						serializer.Serialize(stream, obj);
					}
					else if (requestType == typeof(VfQuickStartSMSRequestSend))
					{
                        // param1 holds the SendSmsRequest as XML text; it is parsed first so its
                        // single Content can be copied into one outgoing message per phone number.
                        XmlSerializer serializer = new XmlSerializer(typeof(SendSmsRequest));
                        stream = new MemoryStream();
                        byte[] arrayResponseMessage = Encoding.UTF8.GetBytes(param1 as string);
                        stream.Write(arrayResponseMessage, 0, arrayResponseMessage.Length);
                        stream.Position = 0;
                        SendSmsRequest smsRequest = (SendSmsRequest)serializer.Deserialize(stream);

						VfQuickStartSMSRequestSend obj =
							new VfQuickStartSMSRequestSend();
						List<QsSmsMessage> lista = new List<QsSmsMessage>();
						// Two phone numbers with one text produce two QsSmsMessage entries that
						// share the same Content.
						foreach (string phone in smsRequest.Phones.Phone)
						{
							QsSmsMessage newMessage = new QsSmsMessage();
							newMessage.Content = smsRequest.Content;
							newMessage.Phone = phone;
							lista.Add(newMessage);
						}
						obj.sms.Request.Send.SmsMessage = lista;
						
                        // The stream still holds the parsed input; truncating to zero also moves
                        // the position back to 0, so the new request is written from the start
                        // with no leftover bytes after it.
                        stream.SetLength(0);
                        serializer = new XmlSerializer(typeof(VfQuickStartSMSRequestSend));
						serializer.Serialize(stream, obj);
					}
					else if (requestType == typeof(VfUssdRequestSend))
					{
						VfUssdRequestSend obj =
							new VfUssdRequestSend();
						obj.ussd.Request.Send.Command = param1 as string;
						XmlSerializer serializer = new XmlSerializer(typeof(VfUssdRequestSend));
						serializer.Serialize(stream, obj);
					}
					else if (requestType == typeof(VfUssdRequestSelect))
					{
						VfUssdRequestSelect obj =
							new VfUssdRequestSelect();
						XmlSerializer serializer = new XmlSerializer(typeof(VfUssdRequestSelect));
						serializer.Serialize(stream, obj);
					}

					// Serializing leaves the position at the end, so it is rewound before the
					// reader copies the whole XML into the returned string.
					stream.Position = 0;
					streamReader = new StreamReader(stream);
					requestString = streamReader.ReadToEnd();
					stream.Close();
					streamReader.Close();

					return requestString;
				}
				catch (Exception ex)
				{
					// The full exception text is logged and both the stream and the reader are
					// closed if they were created, so callers only ever see null for a failed
					// build.
					CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Error,
						ex.ToString());
					if (stream != null)
						stream.Close();
					if (streamReader != null)
						streamReader.Close();
					return null;
				}

			}
		}
		#endregion
	}
}
