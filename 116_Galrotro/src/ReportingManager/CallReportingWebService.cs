namespace Galrotro.ReportingManager
{
    using LogEngine;
    using Platform;
    using Serializer.Reporting;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using System.Web.Services.Protocols;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    sealed class CallReportingWebService
    {
        #region PRIVATES
        DateTime finished = DateTime.MinValue;
        RC result = RC.Ignore;

        static readonly String user;
        static readonly String pass;
        static readonly String reportingInfoType;
        static readonly String reportingUrl;

        DateTime started;
        Exception runException;

        long lastSentNumber;
        long currentToSendNumber;

        Reporting reportingToSend;
        Boolean isEqualProduct, isEqualSystem, isEqualDevices, isEqualSIMs;

        static Boolean validateRC = true;
        #endregion

        static CallReportingWebService()
        {
            user = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "ReportingUser");
            if (String.IsNullOrEmpty(user)) user = "<reporting-user>";
            pass = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "ReportingPass");
            if (String.IsNullOrEmpty(pass)) pass = "<reporting-password>";

            reportingInfoType = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "ReportingInfoType");
            if (String.IsNullOrEmpty(reportingInfoType)) reportingInfoType = "RE-FSC-10.5-2.1-DEV";

            reportingUrl = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "ReportingUrl");
            if (String.IsNullOrEmpty(reportingUrl)) reportingUrl = "https://reporting.example/vf-mis-webservices/wsuploaddata/wsuploaddata/WSUploadData.php";
        }

        class MyCulture
        {
            internal CultureInfo ThreadCulture;
            internal CultureInfo ThreadUiCulture;
        }

        internal void SendReportingData(long lastSentNumber, long currentToSendNumber)
        {
            this.lastSentNumber = lastSentNumber;
            this.currentToSendNumber = currentToSendNumber;
            started = DateTime.Now;

            MyCulture mc = new MyCulture();
            mc.ThreadCulture = Thread.CurrentThread.CurrentCulture;
            mc.ThreadUiCulture = Thread.CurrentThread.CurrentUICulture;
            ThreadPool.QueueUserWorkItem((notUsed) => { this.Run(mc); });
        }

        internal Boolean Done { get; private set; }
        internal enum RC { OK = 0, Error = 1, Ignore = 2 };
        internal RC Result
        {
            get { return (result); }
        }

        public override string ToString()
        {
            try
            {
                String aux = "Reporting " + Logger.FormatHHmmssfff(started);
                if (Done) aux += ";done: " + Logger.FormatHHmmssfff(finished);
                if (runException != null) aux += Environment.NewLine + runException;
                return (aux);
            }
            catch (Exception ex)
            {
                return ("Reporting: " + ex);
            }
        }

        internal static Boolean Validate(Tracer tracer, String xml, String schema)
        {
            try
            {
                if (File.Exists(schema))
                {
                    validateRC = true;
                    StringReader stringReader = new StringReader(xml);
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.Schemas.Add(String.Empty, schema);
                    settings.ValidationEventHandler += new ValidationEventHandler(ValidationEventHandler);
                    settings.ValidationType = ValidationType.Schema;
                    XmlReader xmlReader = XmlReader.Create(stringReader, settings);
#pragma warning disable 168
                    while (xmlReader.Read()) { }
#pragma warning restore 168
                    stringReader.Dispose();
                    return (validateRC);
                }
                tracer.WriteErrorLine("Schema: " + schema + " not found!");
                return (false);
            }
            catch (Exception ex)
            {
                tracer.WriteErrorLine(ex);
                return (false);
            }
        }

        #region PRIVATE METHODS

        void Run(Object obj)
        {
            MyCulture mc = obj as MyCulture;
            if (mc != null)
            {
                Thread.CurrentThread.CurrentCulture = mc.ThreadCulture;
                Thread.CurrentThread.CurrentUICulture = mc.ThreadUiCulture;
            }

            String fnTmp = String.Empty;
            String fnToSend = String.Empty;

            result = RC.Ignore;
            Tracer tracer = new Tracer("LastSent=" + lastSentNumber + ";CurrentToSend=" + currentToSendNumber);
            try
            {
                for (Int64 i = lastSentNumber + 1; i <= currentToSendNumber; i++)
                {
                    fnTmp = FileSystemData.TempFilename("xml");
                    fnToSend = ReportingManager.ToSendFilename(i);
                    if (!File.Exists(fnToSend))
                    {
                        tracer.WriteErrorLine("Skip I=" + i + "; " + fnToSend);
                        ReportingManager.IncrementLastSent();
                        continue;
                    }

                    CheckAgainstLastSent(tracer, i, fnToSend);
                    result = SendXML(tracer, fnTmp, i);
                    if (!String.IsNullOrEmpty(ReportingManager.TestKey)) Utilities.WR(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " " + result.ToString());
                    tracer.WriteTraceLine("Result=" + result + "; I=" + i);
                    RemoveTempFile(fnTmp);
                    if (result == RC.Error) break;

                    File.Copy(fnToSend, ReportingManager.FileSystem.ReportingLastSentFileName, true);
                    ReportingManager.IncrementLastSent();
                    ReportingManager.ReportingSent = DateTime.Now.ToString("yyyyMMddHHmmss");
                    File.Delete(fnToSend);

                    if (i < currentToSendNumber) Thread.Sleep(1000);
                }
            }
            catch (Exception ex)
            {
                ReportException(tracer, ex, false);
            }
            finally
            {
                finished = DateTime.Now;
                Done = true;
                tracer.Dispose();
            }
        }

        static void RemoveTempFile(String tempFile)
        {
            if (File.Exists(tempFile)) File.Delete(tempFile);
        }

        void CheckAgainstLastSent(Tracer tracer, Int64 i, String fnToSend)
        {
            reportingToSend = ReportingManager.ReadReporting(fnToSend);
            Reporting reportingSent;
            String fnLastSent = ReportingManager.FileSystem.ReportingLastSentFileName;
            if (!File.Exists(fnLastSent))
            {
                tracer.WriteTraceLine("Create " + fnLastSent);
                reportingSent = new Reporting();
                ReportingManager.SaveReportingSettings(fnLastSent, reportingSent);
            }
            else
            {
                reportingSent = ReportingManager.ReadReporting(fnLastSent);
            }

            if (reportingToSend.IsEqualVersion(reportingSent))
            {
                isEqualProduct = reportingToSend.ReportingInfo.Product.IsEqual(reportingSent.ReportingInfo.Product);
                isEqualSystem = reportingToSend.ReportingInfo.System.IsEqual(reportingSent.ReportingInfo.System);
                isEqualDevices = reportingToSend.ReportingInfo.DeviceList.IsEqual(reportingSent.ReportingInfo.DeviceList);
                isEqualSIMs = reportingToSend.ReportingInfo.SimCards.IsEqual(reportingSent.ReportingInfo.SimCards);
            }
            else
            {
                tracer.WriteTraceLine("Id/ProductID changed!");
                isEqualProduct = false;
                isEqualSystem = false;
                isEqualDevices = false;
                isEqualSIMs = false;
            }
            if (isEqualProduct) { tracer.WriteTraceLine("Reset Product!"); reportingToSend.ReportingInfo.Product = null; }
            if (isEqualSystem) { tracer.WriteTraceLine("Reset System!"); reportingToSend.ReportingInfo.System = null; }
            if (isEqualDevices) { tracer.WriteTraceLine("Reset DeviceList!"); reportingToSend.ReportingInfo.DeviceList = null; }
            if (isEqualSIMs) { tracer.WriteTraceLine("Reset SimCards!"); reportingToSend.ReportingInfo.SimCards = null; }

            if (reportingToSend.ReportingUsage != null)
            {
                ReportingUsage ru = reportingToSend.ReportingUsage;
                ru.NetworkAvailables = null;
                if ((ru.SmsData != null) && (ru.SmsData.List != null) && (ru.SmsData.List.Count == 0)) { tracer.WriteTraceLine("No SMS!"); ru.SmsData = null; }
                if ((ru.Connections != null) && (ru.Connections.List != null) && (ru.Connections.List.Count == 0)) { tracer.WriteTraceLine("No connections!"); ru.Connections = null; }
            }

            if (reportingToSend.ReportingInfo != null)
            {
                ReportingInformation ri = reportingToSend.ReportingInfo;
                if ((ri.SimCards != null) && (ri.SimCards.SimList.Count == 0)) { tracer.WriteTraceLine("No SIMs!"); ri.SimCards = null; }
                if ((ri.DeviceList != null) && (ri.DeviceList.Devs.Count == 0)) { tracer.WriteTraceLine("No Devices!"); ri.DeviceList = null; }
            }
        }

        RC SendXML(Tracer tracer, String fnWS, Int64 i)
        {
            try
            {
                ReportingSerializer rs = new ReportingSerializer();
                Tools.Serialize(fnWS, rs, reportingToSend);
                String sendXml = File.ReadAllText(fnWS);
                String xsdFn = ReportingManager.FileSystem.TemplatesDirectory + "vf_mcd_xsd_2.1.xsd";
                if (!String.IsNullOrEmpty(ReportingManager.TestKey)) Utilities.WR(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " I=" + i + Environment.NewLine + sendXml);

                String infoType = reportingToSend.Intern.PropReportingInfoType.Val;
                if (String.IsNullOrEmpty(infoType)) { tracer.WriteTraceLine("Use InfoType=" + reportingInfoType); infoType = reportingInfoType; }
                else if (!infoType.Equals(reportingInfoType)) tracer.WriteTraceLine("Send with InfoType=" + infoType);

                if (!Validate(tracer, sendXml, xsdFn))
                {
                    sendXml = sendXml.Replace(" Validated=\"true\"", " Validated=\"false\"");
                    tracer.WriteTraceLine("Invalid:" + Environment.NewLine + sendXml);
                }

                if (ReportingManager.TestKey.Contains("nosend;")) return(RC.Ignore);
                GzipWebService gws = new GzipWebService(true, true);
                gws.Url = reportingUrl;
                CredentialCache wsCredentials = new CredentialCache();
                Uri uri = new Uri(gws.Url);
                wsCredentials.Add(uri, "Digest", new NetworkCredential(user, pass));
                gws.Credentials = wsCredentials;

                String result = "ERROR";
                result = gws.saveData(reportingToSend.Id, sendXml, infoType);
                tracer.WriteTraceLine("result=" + result);
                Int32 iRes = 0;
                if (!Int32.TryParse(result, out iRes)) return (RC.Error);
                if (iRes >= 1) return (RC.OK);
                return (RC.Error);
            }
            catch (WebException ex)
            {
                ReportException(tracer, ex, false);
                return (RC.Error);
            }
            catch (SoapException ex)
            {
                ReportException(tracer, ex, true);
                return (RC.Error);
            }
            catch (Exception ex)
            {
                ReportException(tracer, ex, true);
                return (RC.Error);
            }
        }

        static void ValidationEventHandler(Object sender, ValidationEventArgs e)
        {
            String aux = "Schema Validation: " + e.Message;
            if (e.Severity == XmlSeverityType.Warning) ReportingManager.Logger.Log(TraceLevel.Warning, aux);
            else if (e.Severity == XmlSeverityType.Error)
            {
                ReportingManager.Logger.Log(TraceLevel.Error, aux);
                validateRC = false;
            }
            if (!String.IsNullOrEmpty(ReportingManager.TestKey)) Utilities.WR(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " " + aux);
        }

        void ReportException(Tracer tracer, Exception ex, Boolean byePass)
        {
            try
            {
                runException = ex;
                WebException webEx = ex as WebException;
                if ((webEx != null) && (webEx.Status == WebExceptionStatus.Timeout))
                {
                    tracer.WriteTraceLine("ByePass=" + byePass + ": " + ex.Message);
                }
                else
                {
                    NullReferenceException nre = ex as NullReferenceException;
                    if (nre != null) tracer.WriteErrorLine("ByePass=" + byePass + ": call aborted");
                    else tracer.WriteErrorLine("ByePass=" + byePass + ": " + ex.Message);
                }
                ReportingManager.ByePassCall = byePass;
                if (!String.IsNullOrEmpty(ReportingManager.TestKey)) Utilities.WR(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " *ERROR* :" + ex);
            }
            catch (Exception ex2)
            {
                ReportingManager.Logger.Log(TraceLevel.Error, ex2, "ReportException:" + ReportingManager.ByePassCall);
            }
        }
        #endregion
    }

    public class GzipWebResponse : WebResponse
    {
        readonly WebResponse wr;
        Stream responseStream;

        internal GzipWebResponse(WebResponse wrapped)
        {
            wr = wrapped;
        }

        public override Stream GetResponseStream()
        {
            if (responseStream == null)
            {
                responseStream = wr.GetResponseStream();
                if (String.Compare(Headers["Content-Encoding"], "gzip", true) == 0)
                {
                    responseStream = new System.IO.Compression.GZipStream(responseStream, System.IO.Compression.CompressionMode.Decompress, false);
                }
            }
            return responseStream;
        }

        public override void Close()
        {
            if (responseStream != null) responseStream.Close();
            wr.Close();
        }

        public override long ContentLength
        {
            get { return wr.ContentLength; }
            set { wr.ContentLength = value; }
        }

        public override String ContentType
        {
            get { return wr.ContentType; }
            set { wr.ContentType = value; }
        }

        public override Uri ResponseUri
        {
            get { return wr.ResponseUri; }
        }

        public override WebHeaderCollection Headers
        {
            get { return wr.Headers; }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    [System.Web.Services.WebServiceBindingAttribute(Name = "WSUploadDataBinding", Namespace = "urn:vf-mis-webservices.wsuploaddata")]
    public class WSUploadData : System.Web.Services.Protocols.SoapHttpClientProtocol
    {
        private System.Threading.SendOrPostCallback saveDataOperationCompleted;
        private bool useDefaultCredentialsSetExplicitly;

        public WSUploadData()
        {
            if (this.IsLocalFileSystemWebService(this.Url))
            {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else
            {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        public new string Url
        {
            get
            {
                return base.Url;
            }
            set
            {
                if ((this.IsLocalFileSystemWebService(base.Url) && !this.useDefaultCredentialsSetExplicitly) && !this.IsLocalFileSystemWebService(value))
                {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }

        public new bool UseDefaultCredentials
        {
            get
            {
                return base.UseDefaultCredentials;
            }
            set
            {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        public event saveDataCompletedEventHandler saveDataCompleted;

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:vf-mis-webservices.wsuploaddata#saveData", RequestNamespace = "urn:vf-mis-webservices.wsuploaddata", ResponseNamespace = "urn:vf-mis-webservices.wsuploaddata")]
        [return: System.Xml.Serialization.SoapElementAttribute("result", DataType = "integer")]
        public string saveData(string userId, string data, string infoType)
        {
            object[] results = this.Invoke("saveData", new object[] {
                    userId,
                    data,
                    infoType});
            return ((string)(results[0]));
        }

        public void saveDataAsync(string userId, string data, string infoType)
        {
            this.saveDataAsync(userId, data, infoType, null);
        }

        public void saveDataAsync(string userId, string data, string infoType, object userState)
        {
            if ((this.saveDataOperationCompleted == null))
            {
                this.saveDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsaveDataOperationCompleted);
            }
            this.InvokeAsync("saveData", new object[] {
                    userId,
                    data,
                    infoType}, this.saveDataOperationCompleted, userState);
        }

        private void OnsaveDataOperationCompleted(object arg)
        {
            if ((this.saveDataCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.saveDataCompleted(this, new saveDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        public new void CancelAsync(object userState)
        {
            base.CancelAsync(userState);
        }

        private bool IsLocalFileSystemWebService(string url)
        {
            if (((url == null)
                        || (url == string.Empty)))
            {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024)
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0)))
            {
                return true;
            }
            return false;
        }
    }

    class GzipWebService : WSUploadData
    {
        readonly bool acceptZippedResponse;
        readonly bool sendZippedRequest;

        internal GzipWebService(bool acceptZippedResponse, bool sendZippedRequest)
        {
            this.acceptZippedResponse = acceptZippedResponse;
            this.sendZippedRequest = sendZippedRequest;
        }

        internal GzipWebService()
        {
        }

        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest req = base.GetWebRequest(uri);
            return (new GzipWebRequest(req, sendZippedRequest, acceptZippedResponse));
        }
    }
}
