/*
 * Sends HTTP GET and POST requests to a device, turns the XML replies into typed objects, and
 * builds the XML request bodies those calls carry. A caller typically builds a body with
 * GetRequestString, which stamps the session token into most request types, then passes it to
 * SendPostCommand, or calls SendGetCommand with a URL and command path. Each reply is first tested
 * by IsErrorResponse and then parsed either by GetLastError into an ErrorResponse or by
 * GetResponseObject into the requested type. The two senders and GetRequestString share one static
 * lock, so across threads only one of them runs at a time. Handled failures are logged through Log
 * and end in a null result.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.Galvorio
{
    class CommonFunctions
    {
        /// <summary>
        /// The single lock taken by SendGetCommand, SendPostCommand and GetRequestString, so that
        /// requests to the device and request building never overlap between threads. C# locks are
        /// reentrant, so the same thread may take it again without blocking.
        /// </summary>
        static object informationLock = new object();
        #region communicate with device
        static internal object SendGetCommand(string url, string command, string method, int timeOut, string contenType, Type typeOfResponse)
        {
            lock (informationLock)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(url);
                sb.Append(command);
                Stream responseStream = null;
                HttpWebResponse httpResponse = null;
                // The as-cast yields null when the URL's scheme does not produce an
                // HttpWebRequest. In that case no request is sent and the method falls through to
                // the log-and-null branch below.
                HttpWebRequest request = WebRequest.Create(sb.ToString()) as HttpWebRequest;

                if (request != null)
                {
                        request.Method = method;
                        // ServicePoint is shared by all requests to the same host, so turning off
                        // the 100-Continue handshake here also holds for later requests to that
                        // host.
                        request.ServicePoint.Expect100Continue = false;
                        // Timeout is in milliseconds, and it is taken straight from the caller.
                        request.Timeout = timeOut;
                        request.ContentType = contenType;
                        // GetResponse throws a WebException on a timeout or a non-success HTTP
                        // status. Nothing here catches it, so it reaches the caller, and the lock
                        // is still released when the lock block is left.
                        httpResponse = (HttpWebResponse)request.GetResponse();
                }
                
                if (httpResponse != null)
                {
                    responseStream = httpResponse.GetResponseStream();
                    StreamReader reader = new StreamReader(responseStream);
                    string responseString = reader.ReadToEnd();
                    responseStream.Close();
                    // Any reply whose root element is that of ErrorResponse is parsed as
                    // ErrorResponse instead of typeOfResponse, so callers must check which type
                    // they got back.
                    if (IsErrorResponse(responseString))
                    {
                        return GetLastError(responseString);
                    }
                    else
                    {
                        return GetResponseObject(responseString, typeOfResponse);
                    }
                }
                else
                {
                    // This branch is reached only when the cast above produced no HttpWebRequest.
                    LogError("GalvorioRndisSimHandler.SendGetCommand(). Response streem is null.");
                    return null;
                }
            }
        }

        /// <summary>
        /// Posts postData as the body with a fixed 60000 ms (60 s) timeout. When typeOfResponse is
        /// string, the raw reply text is returned unless it parses as an ErrorResponse.
        /// SendGetCommand has no such shortcut.
        /// </summary>
        static internal object SendPostCommand(string url, string postData, Type typeOfResponse)
        {
            lock (informationLock)
            {
                WebRequest request = WebRequest.Create(url);
                request.Method = "POST";
                request.Timeout = 60000;
                // ContentLength is set from the UTF-8 byte count rather than the character count.
                // For example, "é" is one character but two bytes, so a body of "é1" sends length
                // 3.
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);

                request.ContentType = "text";
                request.ContentLength = byteArray.Length;

                // GetRequestStream must come after Method and ContentLength are set, because they
                // cannot be changed once the stream is open.
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(byteArray, 0, byteArray.Length);
                requestStream.Close();

                WebResponse response = request.GetResponse();
                if (response != null)
                {
                    Stream dataStream = response.GetResponseStream();
                    StreamReader reader = new StreamReader(dataStream);
                    string responseString = reader.ReadToEnd();
                    dataStream.Close();
                    if (IsErrorResponse(responseString))
                    {
                        return GetLastError(responseString);
                    }
                    else
                    {
                        // The string check is made only after the error test, so an ErrorResponse
                        // body still comes back as an ErrorResponse object and not as text.
                        if (typeOfResponse == typeof(string))
                            return responseString;
                        else
                            return GetResponseObject(responseString, typeOfResponse);
                    }
                }
                else
                {
                    LogError("GalvorioRndisSimHandler.SendPostCommand(). Response streem is null.");
                    return null;
                }
            }
        }

        /// <summary>
        /// True when the reply is XML whose root element matches ErrorResponse.
        /// </summary>
        private static bool IsErrorResponse(string responseString)
        {
            try
            {
                using (XmlReader xmlReader = XmlReader.Create(new StringReader(responseString)))
                {
                    // CanDeserialize looks only at the root element's name and namespace. A reply
                    // with a matching root but a malformed body is still treated as an error, and
                    // GetLastError then returns null.
                    return new XmlSerializer(typeof(ErrorResponse)).CanDeserialize(xmlReader);
                }
            }
            catch (XmlException)
            {
                // Text that is not XML at all counts as a normal reply and goes on to
                // GetResponseObject.
                return false;
            }
        }

        /// <summary>
        /// Returns the parsed ErrorResponse, or null after logging when deserialization fails.
        /// </summary>
        public static ErrorResponse GetLastError(string errorString)
        {
            ErrorResponse lastGalvorioError = null;
            MemoryStream serializedContent = null;

            try
            {
                serializedContent = new MemoryStream();

                // ASCII encoding replaces every non-ASCII character with '?' before parsing, so
                // error text in other scripts arrives altered. GetResponseObject uses UTF-8
                // instead.
                byte[] errorByteArray = Encoding.ASCII.GetBytes(errorString);
                serializedContent.Write(errorByteArray, 0, errorByteArray.Length);
                serializedContent.Position = 0;

                XmlSerializer deserializer = new XmlSerializer(typeof(ErrorResponse));
                lastGalvorioError = (ErrorResponse)deserializer.Deserialize(serializedContent);
                serializedContent.Close();
                return lastGalvorioError;
            }
            catch (Exception e)
            {
                // Any exception is logged and swallowed. The method then returns the still-null
                // lastGalvorioError after the finally block.
                LogError(e.ToString());
            }
            finally
            {
                if (serializedContent != null)
                {
                    serializedContent.Close();
                }
            }

            return lastGalvorioError;
        }

        /// <summary>
        /// Deserializes responseString as type through UTF-8 bytes in a MemoryStream. It returns
        /// null after logging on any failure, such as a root element that does not match the type.
        /// </summary>
        public static Object GetResponseObject(string responseString, Type type)
        {
            MemoryStream serializedContent = null;
            try
            {
                serializedContent = new MemoryStream();

                byte[] byteArray = Encoding.UTF8.GetBytes(responseString);
                serializedContent.Write(byteArray, 0, byteArray.Length);
                serializedContent.Position = 0;

                // A new XmlSerializer is built on every call for whatever type is passed, so the
                // caller's Type alone decides the shape that is expected.
                XmlSerializer deserializer = new XmlSerializer(type);
                Object obj = deserializer.Deserialize(serializedContent);

                serializedContent.Close();

                return obj;

            }
            catch (Exception e)
            {
                LogError(e.ToString());
                if (serializedContent != null)
                {
                    serializedContent.Close();
                }
                return null;
            }

        }

        /// <summary>
        /// Serializes one request object chosen by requestType and returns its XML text. The
        /// parameters mean different things in each branch: param1 and param2 are strings for the
        /// simple types and an existing request object for the others, while param3 and param4 are
        /// read only for PinOperation. Any exception, including a wrong parameter type, is logged,
        /// and the method returns null.
        /// </summary>
        public static string GetRequestString(object param1, object param2, string param3, string param4, Type requestType, string token)
        {
            lock (informationLock)
            {
                string retStr = string.Empty;
                Stream writer = null;
                try
                {
                    // PinOperation is the only branch that uses all four parameters. OperateType,
                    // CurrentPin, NewPin and PukCode map to param1 to param4 in that order.
                    if (requestType == typeof(Galrotro.Jalnetia.Quickstartsdk.Galvorio.PinOperation))
                    {
                        PinOperation pin = new PinOperation();
                        pin.OperateType = param1 as string;
                        pin.CurrentPin = param2 as string;
                        pin.NewPin = param3;
                        pin.PukCode = param4;
                        pin.Token = token;
                        XmlSerializer serializer = new XmlSerializer(typeof(PinOperation));
                        writer = new MemoryStream();
                        serializer.Serialize(writer, pin);
                        writer.Position = 0;
                        StreamReader reader = new StreamReader(writer);
                        retStr = reader.ReadToEnd();
                        writer.Close();
                    }
                    else if (requestType == typeof(GalvorioNetworkRequest))
                    {
                        GalvorioNetworkRequest req = new GalvorioNetworkRequest();
                        req.NetworkMode = param1 as string;
                        req.NetworkBand = param2 as string;
                        req.Token = token;
                        XmlSerializer serializer = new XmlSerializer(typeof(GalvorioNetworkRequest));
                        writer = new MemoryStream();
                        serializer.Serialize(writer, req);
                        writer.Position = 0;
                        StreamReader reader = new StreamReader(writer);
                        retStr = reader.ReadToEnd();
                        writer.Close();
                    }

                    else if (requestType == typeof(ConnectionSettingsRequest))
                    {
                        // param1 must already be a ConnectionSettingsRequest. If it is not, the
                        // as-cast gives null, setting Token throws, and the catch returns null.
                        // The passed object is changed in place, because its Token is overwritten.
                        ConnectionSettingsRequest csReq = param1 as ConnectionSettingsRequest;
                        csReq.Token = token;
                        XmlSerializer serializer = new XmlSerializer(typeof(ConnectionSettingsRequest));
                        writer = new MemoryStream();
                        serializer.Serialize(writer, csReq);
                        writer.Position = 0;
                        StreamReader reader = new StreamReader(writer);
                        retStr = reader.ReadToEnd();
                        writer.Close();
                    }
                    else if (requestType == typeof(ConnectionSettingsResponse))
                    {
                        // This branch serializes param1 unchanged and does not set a token.
                        ConnectionSettingsResponse response = param1 as ConnectionSettingsResponse;
                        XmlSerializer serializer = new XmlSerializer(typeof(ConnectionSettingsResponse));
                        writer = new MemoryStream();
                        serializer.Serialize(writer, response);
                        writer.Position = 0;
                        StreamReader reader = new StreamReader(writer);
                        retStr = reader.ReadToEnd();
                        writer.Close();
                    }
                    else if (requestType == typeof(DeviceMode))
                    {
                        DeviceMode mode = new DeviceMode();
                        mode.Mode = param1 as string;
                        mode.Token = token;
                        XmlSerializer serializer = new XmlSerializer(typeof(DeviceMode));
                        writer = new MemoryStream();
                        serializer.Serialize(writer, mode);
                        writer.Position = 0;
                        StreamReader reader = new StreamReader(writer);
                        retStr = reader.ReadToEnd();
                        writer.Close();
                    }
                    else if (requestType == typeof(Dialup))
                    {
                        Dialup dUp = new Dialup();
                        dUp.Action = param1 as string;
                        dUp.Token = token;
                        XmlSerializer serializer = new XmlSerializer(typeof(Dialup));
                        writer = new MemoryStream();
                        serializer.Serialize(writer, dUp);
                        writer.Position = 0;
                        StreamReader reader = new StreamReader(writer);
                        retStr = reader.ReadToEnd();
                        writer.Close();
                    }
                    else if (requestType == typeof(GalvorioProfileRequest))
                    {
                        GalvorioProfileRequest pr = param1 as GalvorioProfileRequest;
                        pr.Token = token;
                        XmlSerializer serializer = new XmlSerializer(typeof(GalvorioProfileRequest));
                        writer = new MemoryStream();
                        serializer.Serialize(writer, pr);
                        writer.Position = 0;
                        StreamReader reader = new StreamReader(writer);
                        retStr = reader.ReadToEnd();
                        writer.Close();
                    }
                    else if (requestType == typeof(GalvorioSelectOrDeleteProfileRequest))
                    {
                        GalvorioSelectOrDeleteProfileRequest pr = param1 as GalvorioSelectOrDeleteProfileRequest;
                        pr.Token = token;
                        XmlSerializer serializer = new XmlSerializer(typeof(GalvorioSelectOrDeleteProfileRequest));
                        writer = new MemoryStream();
                        serializer.Serialize(writer, pr);
                        writer.Position = 0;
                        StreamReader reader = new StreamReader(writer);
                        retStr = reader.ReadToEnd();
                        writer.Close();
                    }
                    else if (requestType == typeof(Galrotro.Jalnetia.Quickstartsdk.Internal.SmsCount))
                    {
                        Galrotro.Jalnetia.Quickstartsdk.Internal.SmsCount cnt = param1 as Galrotro.Jalnetia.Quickstartsdk.Internal.SmsCount;
                        XmlSerializer serializer = new XmlSerializer(typeof(Galrotro.Jalnetia.Quickstartsdk.Internal.SmsCount));
                        writer = new MemoryStream();
                        serializer.Serialize(writer, cnt);
                        writer.Position = 0;
                        StreamReader reader = new StreamReader(writer);
                        retStr = reader.ReadToEnd();
                        writer.Close();
                    }
                    else if (requestType == typeof(Galrotro.Jalnetia.Quickstartsdk.Internal.QuerySmsListRequest))
                    {
                        // The direct cast throws InvalidCastException for any other type, which
                        // ends in the logged null result.
                        Galrotro.Jalnetia.Quickstartsdk.Internal.QuerySmsListRequest req = (Galrotro.Jalnetia.Quickstartsdk.Internal.QuerySmsListRequest)param1;
                        XmlSerializer serializer = new XmlSerializer(typeof(Galrotro.Jalnetia.Quickstartsdk.Internal.QuerySmsListRequest));
                        writer = new MemoryStream();
                        serializer.Serialize(writer, req);
                        writer.Position = 0;
                        StreamReader reader = new StreamReader(writer);
                        retStr = reader.ReadToEnd();
                        writer.Close();
                    }
                    else if (requestType == typeof(Galrotro.Jalnetia.Quickstartsdk.Internal.QueryPduSmsListRequest))
                    {
                        Galrotro.Jalnetia.Quickstartsdk.Internal.QueryPduSmsListRequest req = (Galrotro.Jalnetia.Quickstartsdk.Internal.QueryPduSmsListRequest)param1;
                        XmlSerializer serializer = new XmlSerializer(typeof(Galrotro.Jalnetia.Quickstartsdk.Internal.QueryPduSmsListRequest));
                        writer = new MemoryStream();
                        serializer.Serialize(writer, req);
                        writer.Position = 0;
                        StreamReader reader = new StreamReader(writer);
                        retStr = reader.ReadToEnd();
                        writer.Close();
                    }
                    else if (requestType == typeof(Galrotro.Jalnetia.Quickstartsdk.Internal.SmsSettingsRequest))
                    {
                        Galrotro.Jalnetia.Quickstartsdk.Internal.SmsSettingsRequest req = (Galrotro.Jalnetia.Quickstartsdk.Internal.SmsSettingsRequest)param1;
                        XmlSerializer serializer = new XmlSerializer(typeof(Galrotro.Jalnetia.Quickstartsdk.Internal.SmsSettingsRequest));
                        writer = new MemoryStream();
                        serializer.Serialize(writer, req);
                        writer.Position = 0;
                        StreamReader reader = new StreamReader(writer);
                        retStr = reader.ReadToEnd();
                        writer.Close();
                    }
                    else if (requestType == typeof(Galrotro.Jalnetia.Quickstartsdk.Internal.DeleteSmsRequest))
                    {
                        Galrotro.Jalnetia.Quickstartsdk.Internal.DeleteSmsRequest req = new Galrotro.Jalnetia.Quickstartsdk.Internal.DeleteSmsRequest();
                        // param1 must be a string[] of indexes. Any other type makes the cast
                        // throw, and the method returns null.
                        req.Index = (string[])param1;
                        req.Token = token;
                        XmlSerializer serializer = new XmlSerializer(typeof(Galrotro.Jalnetia.Quickstartsdk.Internal.DeleteSmsRequest));
                        writer = new MemoryStream();
                        serializer.Serialize(writer, req);
                        writer.Position = 0;
                        StreamReader reader = new StreamReader(writer);
                        retStr = reader.ReadToEnd();
                        writer.Close();
                    }

                    else if (requestType == typeof(Galrotro.Jalnetia.Quickstartsdk.Internal.SendSmsRequest))
                    {
                        // Here param1 is SendSmsRequest XML text, not an object. It is parsed,
                        // stamped with the token and serialized again, so the returned XML differs
                        // from the input only by the token and by the serializer's formatting.
                        XmlSerializer serializer = new XmlSerializer(typeof(Galrotro.Jalnetia.Quickstartsdk.Internal.SendSmsRequest));
                        writer = new MemoryStream();
                        byte[] byteArray = Encoding.UTF8.GetBytes(param1 as string);
                        writer.Write(byteArray, 0, byteArray.Length);
                        writer.Position = 0;
                        Galrotro.Jalnetia.Quickstartsdk.Internal.SendSmsRequest req = (Galrotro.Jalnetia.Quickstartsdk.Internal.SendSmsRequest)serializer.Deserialize(writer);
                        req.Token = token;
                        // A fresh stream is needed here because the parse has already consumed the
                        // first one.
                        writer = new MemoryStream();
                        serializer.Serialize(writer, req);
                        writer.Position = 0;
                        StreamReader reader = new StreamReader(writer);
                        retStr = reader.ReadToEnd();
                        writer.Close();
                    }
                    else if (requestType == typeof(GalvorioUssdData))
                    {
                        GalvorioUssdData dt = (GalvorioUssdData)param1;
                        dt.Token = token;
                        XmlSerializer serializer = new XmlSerializer(typeof(GalvorioUssdData));
                        writer = new MemoryStream();
                        serializer.Serialize(writer, dt);
                        writer.Position = 0;
                        StreamReader reader = new StreamReader(writer);
                        retStr = reader.ReadToEnd();
                        writer.Close();
                    }
                    // A requestType that matches no branch leaves retStr empty, so the caller gets
                    // an empty string rather than null.
                    return retStr;
                }
                catch (Exception e)
                {
                    LogError(e.ToString());
                    if (writer != null)
                    {
                        writer.Close();
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns 0 for any input int.Parse rejects, such as null, "abc" or "2147483648" (one past
        /// int.MaxValue). A result of 0 therefore cannot be told apart from a real "0".
        /// </summary>
        public static int ConvertToInt(string data)
        {
            int retVal = 0;
            try
            {
                retVal = int.Parse(data);
            }
            catch
            {
                return 0;
            }
            return retVal;
        }

        #endregion

        #region logger
        /// <summary>
        /// Each of these helpers passes one System.Diagnostics.TraceLevel to Log along with the
        /// message.
        /// </summary>
        static void LogError(string message)
        {
            Log(System.Diagnostics.TraceLevel.Error, message);
        }
        static void LogWarning(string message)
        {
            Log(System.Diagnostics.TraceLevel.Warning, message);
        }
        static void LogInfo(string message)
        {
            Log(System.Diagnostics.TraceLevel.Info, message);
        }
        static void LogVerbose(string message)
        {
            Log(System.Diagnostics.TraceLevel.Verbose, message);
        }
        /// <summary>
        /// Every message is prefixed with "JalnetiaManager: " before it reaches the shared logger.
        /// </summary>
        static void Log(System.Diagnostics.TraceLevel level, string message)
        {
            CommonObjects.Level0.Logger.Log(level, string.Format("JalnetiaManager: {0}", message));
        }
        #endregion

    }
       
}
