/*
 * Sends one call to an operator web service and maps its reply back into typed output values.
 * CallWsMethod picks the transport by protocol. For SOAP it builds an envelope with SoapRequest
 * and POSTs it; otherwise it builds a GET query string. Both paths go through Prepare for the
 * timeout, client certificate and credentials. The response body is always parsed as XML, and
 * ReadOutputs copies matching element texts into the caller's outputs, converting each to the type
 * of the value already stored there. ToText formats inputs for both the SOAP body and the query
 * string, so both use XML-schema or invariant formats.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Data
{
    /// <summary>
    /// Calls one method of an operator web service (prepaid balance, voucher) with the inputs
    /// and outputs of a WsCallDef: SOAP 1.1 or 1.2, or without SOAP as an HTTP GET in the form
    /// Url/MethodName?name=value&amp;... .
    /// </summary>
    public class WebServiceProxy
    {
        /// <summary>
        /// Envelope namespaces of SOAP 1.1 and SOAP 1.2. Both versions are written with the same
        /// prefix "soap", so only the namespace chosen in SoapRequest tells them apart.
        /// </summary>
        private const string Soap11Envelope = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string Soap12Envelope = "http://www.w3.org/2003/05/soap-envelope";

        private readonly WsProtocol protocol;
        private readonly string targetNamespace;
        private readonly X509Certificate2 certificate;
        private readonly ICredentials credentials;
        /// <summary>
        /// Kept in seconds and multiplied by 1000 in Prepare, because HttpWebRequest.Timeout is in
        /// milliseconds.
        /// </summary>
        private readonly int timeout;

        /// <summary>
        /// WebServiceProxy
        /// </summary>
        /// <param name="protocol">SOAP 1.1, SOAP 1.2 or no SOAP (HTTP GET).</param>
        /// <param name="targetNamespace">Namespace of the web service.</param>
        /// <param name="certificate">Client certificate, or null.</param>
        /// <param name="credentials">Credentials, or null.</param>
        /// <param name="timeout">Timeout in seconds; 0 or less keeps the default of the request.</param>
        public WebServiceProxy(WsProtocol protocol, string targetNamespace, X509Certificate2 certificate, ICredentials credentials, int timeout)
        {
            this.protocol = protocol;
            // With no namespace the action becomes "/MethodName", and the method element in the
            // SOAP body is written without a namespace.
            this.targetNamespace = targetNamespace ?? string.Empty;
            this.certificate = certificate;
            this.credentials = credentials;
            this.timeout = timeout;
        }

        /// <summary>
        /// Calls the method. On success every output whose name appears in the answer gets the
        /// answer's value, converted to the type its entry already has.
        /// </summary>
        /// <param name="url">Address of the web service.</param>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="inputs">Input parameters by name.</param>
        /// <param name="outputs">Output parameters by name, with typed default values.</param>
        /// <returns>true if the service answered; false if the call failed (the error is logged).</returns>
        public bool CallWsMethod(string url, string methodName, Dictionary<string, object> inputs, ref Dictionary<string, object> outputs)
        {
            // The tracer spans the whole call, so the traced answer and any logged exception are
            // recorded against this URL, method and protocol.
            using (Tracer tracer = new Tracer("Url=" + url + ";Method=" + methodName + ";Protocol=" + this.protocol))
            {
                // Every failure lands in the single catch and becomes false: network errors, HTTP
                // error statuses (GetResponse throws WebException for them), unparsable XML, and
                // conversion errors in ReadOutputs; outputs written before a conversion error stay
                // changed.
                try
                {
                    HttpWebRequest request;
                    if (this.protocol == WsProtocol.Soap11 || this.protocol == WsProtocol.Soap12)
                    {
                        request = (HttpWebRequest)WebRequest.Create(url);
                        request.Method = "POST";
                        // The body is encoded before ContentLength is set because the length must
                        // count bytes, not characters; "ä" is one character but two UTF-8 bytes.
                        byte[] body = Encoding.UTF8.GetBytes(this.SoapRequest(methodName, inputs));
                        // TrimEnd avoids a doubled slash: namespace "abc/" and method "Get" give
                        // the action "abc/Get", the same as namespace "abc".
                        string action = this.targetNamespace.TrimEnd('/') + "/" + methodName;
                        // SOAP 1.1 sends the action as a quoted SOAPAction header with text/xml,
                        // while SOAP 1.2 carries it as the action parameter of the
                        // application/soap+xml content type.
                        if (this.protocol == WsProtocol.Soap11)
                        {
                            request.ContentType = "text/xml; charset=utf-8";
                            request.Headers.Add("SOAPAction", "\"" + action + "\"");
                        }
                        else
                        {
                            request.ContentType = "application/soap+xml; charset=utf-8; action=\"" + action + "\"";
                        }
                        // ContentLength and Prepare must come before GetRequestStream, since
                        // HttpWebRequest rejects changes to headers and properties once the
                        // request stream has been obtained.
                        request.ContentLength = body.Length;
                        this.Prepare(request);
                        using (Stream stream = request.GetRequestStream())
                        {
                            stream.Write(body, 0, body.Length);
                        }
                    }
                    else
                    {
                        // The method name is appended to the path and each input becomes
                        // name=value: url "base/", method "Get" and inputs {id=5, ok=true} give
                        // "base/Get?id=5&ok=true". With no inputs, no '?' is added.
                        StringBuilder query = new StringBuilder(url.TrimEnd('/') + "/" + methodName);
                        char separator = '?';
                        foreach (KeyValuePair<string, object> input in inputs)
                        {
                            // Escaping both key and value keeps '&', '=' and spaces inside values
                            // from breaking the query; ToText makes decimal 1.5 "1.5" whatever the
                            // thread culture.
                            query.Append(separator).Append(Uri.EscapeDataString(input.Key)).Append('=').Append(Uri.EscapeDataString(ToText(input.Value)));
                            separator = '&';
                        }
                        request = (HttpWebRequest)WebRequest.Create(query.ToString());
                        request.Method = "GET";
                        this.Prepare(request);
                    }

                    // Both transports expect a well-formed XML answer; any other body makes Load
                    // throw, and the call returns false.
                    XmlDocument answer = new XmlDocument();
                    using (WebResponse response = request.GetResponse())
                    using (Stream stream = response.GetResponseStream())
                    {
                        answer.Load(stream);
                    }

                    // ReadOutputs fills the caller's own dictionary object in place. The answer is
                    // traced only after every output has converted; otherwise the exception is
                    // logged instead.
                    ReadOutputs(answer, outputs);
                    tracer.WriteTraceLine("Answer: " + answer.OuterXml);
                    return true;
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                    return false;
                }
            }
        }

        private void Prepare(HttpWebRequest request)
        {
            // A timeout of 30 becomes 30000 ms; 0 or less leaves the request's default in place.
            if (this.timeout > 0)
            {
                request.Timeout = this.timeout * 1000;
            }
            if (this.certificate != null)
            {
                request.ClientCertificates.Add(this.certificate);
            }
            if (this.credentials != null)
            {
                request.Credentials = this.credentials;
            }
        }

        private string SoapRequest(string methodName, Dictionary<string, object> inputs)
        {
            // Every protocol except Soap12 gets the 1.1 namespace; CallWsMethod calls this only
            // for the two SOAP protocols.
            string envelope = this.protocol == WsProtocol.Soap12 ? Soap12Envelope : Soap11Envelope;
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings { Encoding = Encoding.UTF8 };
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("soap", "Envelope", envelope);
                writer.WriteStartElement("soap", "Body", envelope);
                // The method element and every input element are in targetNamespace, in the
                // dictionary's enumeration order. WriteElementString escapes values, so "<" is
                // sent as "&lt;".
                writer.WriteStartElement(methodName, this.targetNamespace);
                foreach (KeyValuePair<string, object> input in inputs)
                {
                    writer.WriteElementString(input.Key, this.targetNamespace, ToText(input.Value));
                }
                // These close the method, Body and Envelope elements, innermost first.
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            return sb.ToString();
        }

        /// <summary>
        /// Takes for every output the first element of that (local) name in the answer.
        /// </summary>
        private static void ReadOutputs(XmlDocument answer, Dictionary<string, object> outputs)
        {
            // The keys are copied first, because assigning outputs[name] while enumerating the
            // dictionary's own Keys throws InvalidOperationException.
            foreach (string name in new List<string>(outputs.Keys))
            {
                // The first search matches the local name in any namespace, so a prefixed
                // ns:Balance is found for "Balance". The fallback matches the qualified name, so
                // an output that is itself named "ns:Balance" is still found.
                XmlNodeList nodes = answer.GetElementsByTagName(name, "*");
                if (nodes.Count == 0)
                {
                    nodes = answer.GetElementsByTagName(name);
                }
                if (nodes.Count == 0)
                {
                    continue;
                }

                // Only the first match in document order counts. InnerText joins all descendant
                // text, so nested markup is flattened.
                string text = nodes[0].InnerText;
                object old = outputs[name];
                // The preset value picks the conversion: 0 yields int, false yields bool, 0m
                // yields decimal, and a null or string preset keeps the raw text. "12.50" read
                // into an int output throws, and the call returns false.
                if (old is int)
                {
                    outputs[name] = XmlConvert.ToInt32(text);
                }
                else if (old is bool)
                {
                    // Lower-cased because XmlConvert.ToBoolean accepts only "true", "false", "1"
                    // and "0"; "True" becomes "true".
                    outputs[name] = XmlConvert.ToBoolean(text.ToLowerInvariant());
                }
                else if (old is decimal)
                {
                    outputs[name] = XmlConvert.ToDecimal(text);
                }
                else if (old is DateTime)
                {
                    // RoundtripKind keeps the zone information of the text: a trailing Z gives a
                    // Utc value, and no zone gives Unspecified.
                    outputs[name] = XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
                }
                else
                {
                    outputs[name] = text;
                }
            }
        }

        /// <summary>
        /// Null becomes an empty string, so the element or query pair is still sent, but empty.
        /// Booleans become "true" or "false" instead of "True", dates use round-trip ISO form, and
        /// other values use the invariant culture, so double 1.5 is "1.5".
        /// </summary>
        private static string ToText(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (value is bool)
            {
                return XmlConvert.ToString((bool)value);
            }
            if (value is DateTime)
            {
                return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
            }
            if (value is decimal)
            {
                return XmlConvert.ToString((decimal)value);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
