using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.LogEngine;
using System.Globalization;
using System.Net.NetworkInformation;

namespace Galrotro.Platform
{
    /// <summary>
    /// Web service call definition
    /// </summary>
    [Serializable]    
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class WsCallDef
    {
        #region Public

        /// <summary>
        /// WebService call enabled
        /// </summary>
        [XmlAttribute("Enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// Post action
        /// </summary>
        [XmlAttribute("Action")]
        public MessagePostAction Action { get; set; }

        /// <summary>
        /// WebService URL
        /// </summary>
        [XmlAttribute("Url")]        
        public string WsUrl { get; set; }

        /// <summary>
        /// WebService target namespace
        /// </summary>
        [XmlAttribute("TargetNamespace")]
        public string TargetNamespace { get; set; }

        /// <summary>
        /// WebService TargetProtocol
        /// </summary>
        [XmlAttribute("Protocol")]
        public WsProtocol Protocol { get; set; }

        /// <summary>
        /// WebService MethodName
        /// </summary>
        [XmlAttribute("MethodName")]
        public string MethodName { get; set; }

        /// <summary>
        /// Plugin definition if the PostAction is CallPlugin
        /// </summary>
        public QualaliaPlugin Plugin { get; set; }

        /// <summary>
        /// Message box definition if the PostAction is PostMessage
        /// </summary>
        public QualaliaMessage MsgBox { get; set; }

        /// <summary>
        /// Webservice's result
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// Targeted URL if the post action is CallBrowser
        /// </summary>
        public UrlDef Url { get; set; }

        /// <summary>
        /// Parameters for the webservice
        /// </summary>
        [XmlElement("WsInput", typeof(WsParam))]
        public List<WsParam> WsInputs { get; set; }

        /// <summary>
        /// Parameters for the webservice
        /// </summary>
        [XmlElement("WsOutput", typeof(WsParam))]
        public List<WsParam> WsOutputs { get; set; }

        /// <summary>
        /// Contructor
        /// </summary>
        public WsCallDef()
        {
            // Defaults cover attributes missing from the XML. The lists are never left null, so
            // the loops in WsInputsDic, WsOutputsDic and ToString can run on a fresh instance.
            Action = MessagePostAction.MessageBox;
            Protocol = WsProtocol.Get;
            TargetNamespace = string.Empty;
            WsUrl = string.Empty;
            MethodName = string.Empty;
            WsInputs = new List<WsParam>();
            WsOutputs = new List<WsParam>();
            Result = string.Empty;
            MsgBox = new QualaliaMessage();
            Plugin = new QualaliaPlugin();
            Url = new UrlDef();
        }

        /// <summary>
        /// Convert the webservice's input list to a dictionary with the input values converted to the associated data types
        /// </summary> 
        /// <returns>Dictionary</returns>
        public Dictionary<string, object> WsInputsDic()
        {
            // An empty input list gives an empty dictionary. Two inputs with the same name make
            // AddParam2Dic throw ArgumentException.
            Dictionary<string, object> dic = new Dictionary<string, object>();

            foreach (WsParam param in WsInputs)
            {
                AddParam2Dic(param, ref dic);
            }

            return dic;
        }

        /// <summary>
        /// Convert the webservice's output list to a dictionary with the output values converted to the associated data types
        /// </summary> 
        /// <returns>Dictionary</returns>
        public Dictionary<string, object> WsOutputsDic()
        {
            // Same rules as WsInputsDic: empty list gives empty dictionary, duplicate names throw.
            Dictionary<string, object> dic = new Dictionary<string, object>();

            foreach (WsParam param in WsOutputs)
            {
                AddParam2Dic(param, ref dic);
            }

            return dic;
        }

        /// <summary>
        /// Call a messagebox
        /// </summary> 
        public void CallMessageBox(Dictionary<string, object> dic, MobileConnectProfile mcp)
        {
            // Caption stays null when none is configured, and that null is passed to ShowMessage.
            string caption = null;
            MessageBoxIcon icon = MessageBoxIcon.Information;

            // With no MsgBox definition nothing is shown at all.
            if (MsgBox != null)
            {
                // Get the caption
                if (!string.IsNullOrEmpty(MsgBox.Caption))
                {
                    caption = MsgBox.Caption;
                }

                // Get the message box parameters
                string val = MsgBox.Text;

                // Replace the special tokens
                val = WsCallDef.ReplaceSpecialVars(val, dic, mcp);

                icon = MsgBox.Icon;

                // Show the message box
                Utilities.ShowMessage(caption, val, icon);
            }
        }

        /// <summary>
        /// Call a external URL
        /// </summary> 
        public void CallBrowser(Tracer tracer, Dictionary<string, object> dic, MobileConnectProfile mcp)
        {
            // With no URL configured this stays empty. An empty string is not http or https, so
            // the browser is started with an empty parameter and no network check.
            string url = string.Empty;
            // Process the URL if it's specified
            if (Url != null && !string.IsNullOrEmpty(Url.URL))
            {
                // Get the URL
                url = Url.URL;
                url = WsCallDef.ReplaceSpecialVars(url, dic, mcp);
            }

            // If it's an http or https address
            if (url.StartsWith(CommonStrings.HttpsUriScheme, StringComparison.Ordinal) || url.StartsWith(CommonStrings.HttpUriScheme, StringComparison.Ordinal) == true)
            {
                // Check if there is IP connectivity
                if (NetworkInterface.GetIsNetworkAvailable() == false)
                {
                    // Only http and https addresses are gated on connectivity. Any other scheme is
                    // handed to the browser without this check.
                    tracer.WriteTraceLine("No IP connection!");
                    return;
                }
            }
            
            tracer.WriteTraceLine(url);

            // The browser path comes from the environment data, so the address opens in that
            // browser, not through shell association.
            QualaliaProcess proc = new QualaliaProcess(EnvironmentData.GetInstance().OperatingSystem.BrowserLocation);
            proc.Param = url;
            proc.Start();
           
        }

        /// <summary>
        /// Call a external plugin
        /// </summary> 
        public void CallPlugin(Tracer tracer, Dictionary<string, object> dic, MobileConnectProfile mcp)
        {
            // If a plugin is enabled 
            if (Plugin != null)
            {
                // Execute the process according to the process state                  
                switch (Plugin.State)
                {
                    // Already activated. Execute it
                    case L0PluginState.Activated:
                        // Execute it asynchronously so the status message box isn't blocked
                        ThreadPool.QueueUserWorkItem(param => ExecutePlugin(this, mcp));                        
                        // Activated plugins run on a pool thread and this call returns at once.
                        break;

                    // Not activated. Activate and execute it
                    case L0PluginState.NotActivated:
                        // First activate it
                        Plugin.Activate();

                        // Execute it asynchronously so the status message box isn't blocked
                        ThreadPool.QueueUserWorkItem(param => ExecutePlugin(this, mcp));                        
                        // Activate runs synchronously on the caller's thread, so its exceptions
                        // reach the caller. Only Execute is deferred to the pool thread.
                        break;

                    // Invalid state. Throw execption
                    default:
                        // Any state other than Activated or NotActivated is rejected before
                        // anything runs.
                        throw new ApplicationException("Invalid state " + Plugin.State);
                }
                return;
            }
            // There is no plugin selected
            {
                // A null Plugin is treated as a configuration error, not skipped.
                throw new ApplicationException("No Plugin!");
            }
        }        

        /// <summary>
        /// Replace the special tokens in a string
        /// </summary> 
        public static string ReplaceSpecialVars(string s, Dictionary<string, object> dic, MobileConnectProfile mcp)
        {
            // If the string is not empty
            if (!string.IsNullOrEmpty(s))
            {
                // Only string values are substituted, and names are matched case-sensitively
                // between percent signs. Example: key "Msisdn" with value "123" turns "Id
                // %Msisdn%" into "Id 123". Values built by AddParam2Dic are never null, so GetType
                // does not throw for them.
                foreach (string key in dic.Keys)
                {
                    if (dic[key].GetType().Name == "String")
                        s = s.Replace("%" + key + "%", dic[key].ToString());
                }

                // General replaces
                s = Utilities.ReplaceSpecialVars(s, mcp);
            }
            // Null or empty input is returned unchanged without touching the dictionary.
            return s;
        }
        
        /// <summary>
        /// To string
        /// </summary>                     
        public override string ToString()
        {
            // Each list is built as ";WsInputs=(" plus "name/value," pairs. Substring drops the
            // trailing comma and the format string adds the closing bracket. Example: inputs a/1
            // and b/2 give ";WsInputs=(a/1,b/2)".
            string name = string.Empty;

            name += ";WsInputs=(";
            foreach (WsParam param in WsInputs)
            {
                name += param.Name + "/" + param.Value + ",";
            }            

            string output = string.Empty;

            output += ";WsOutputs=(";
            foreach (WsParam param in WsOutputs)
            {
                output += param.Name + "/" + param.Value + ",";
            }            

            return string.Format("WsCall Protocol={0};TargetNamespace={1};WsUrl={2};MethodName={3}{4}){5})", Protocol, TargetNamespace, WsUrl, MethodName, name.Substring(0, name.Length - 1), output.Substring(0, output.Length - 1));
        }
        #endregion

        #region Private

        /// <summary>
        /// Open the plugin
        /// </summary>        
        private static void ExecutePlugin(WsCallDef wsCall, MobileConnectProfile mcp)
        {
            // Call Plugin.Execute
            Tracer tracer = new Tracer("Caller=" + StackHandler.GetCaller());
            // Runs on a pool thread. Exceptions are logged here instead of rethrown, because an
            // unhandled exception on a pool thread ends the process.
            try
            {
                wsCall.Plugin.Execute(wsCall, mcp);
            }
            catch(Exception ex)
            {
                tracer.WriteErrorLine(ex);
            }
            finally
            {
                // The tracer is disposed on both success and failure.
                tracer.Dispose();
            }
        }
        
        /// <summary>
        /// Add a Param to the dictionary converting the input values to the associated data types
        /// </summary> 
        private static void AddParam2Dic(WsParam param, ref Dictionary<string, object> dic)
        {
            // A null Name throws here, before any type conversion.
            string name = new string(param.Name.ToCharArray());
            object val = new object();

            // Every branch below assigns val, so no null value ever reaches the dictionary.
            val = null;
            switch (param.Type)
            {
                case WsParamType.Integer:
                        if (string.IsNullOrEmpty(param.Value))
                        {
                            // Empty values become the type's zero value rather than failing
                            // conversion.
                            val = 0;
                        }   
                        else
                        {
                            // Uses the current culture. Non-numeric text throws FormatException,
                            // and values outside Int32, such as "3000000000", throw
                            // OverflowException.
                            val = Convert.ToInt32(param.Value);
                        }                                             
                    break;

                case WsParamType.Boolean:
                        if (string.IsNullOrEmpty(param.Value))
                        {
                            val = false;
                        }   
                        else
                        {
                            // Accepts "True" or "False" in any letter case; text such as "1" or
                            // "yes" throws FormatException.
                            val = Convert.ToBoolean(param.Value);
                        }                        
                    break;
                                   
                case WsParamType.Decimal:
                        if (string.IsNullOrEmpty(param.Value))
                        {
                            // An empty decimal becomes 0m.
                            val = Convert.ToDecimal(0.0, CultureInfo.InvariantCulture.NumberFormat);
                        }   
                        else
                        {
                            // Invariant culture means the dot is the decimal separator regardless
                            // of the user's locale, so "1.5" becomes 1.5m.
                            val = Convert.ToDecimal(param.Value, CultureInfo.InvariantCulture.NumberFormat);
                        }                                             
                    break;    

                case WsParamType.DateTime:
                        if (string.IsNullOrEmpty(param.Value))
                        {
                           // An empty date becomes the fixed value 1900-01-01, parsed with
                           // invariant culture.
                           val = Convert.ToDateTime("1900-01-01",CultureInfo.InvariantCulture.DateTimeFormat);
                        }   
                        else
                        {
                            // Parsed with invariant date formats, so locale-specific day and month
                            // order is not applied.
                            val = Convert.ToDateTime(param.Value, CultureInfo.InvariantCulture.DateTimeFormat);
                        }                                             
                    break;    

                case WsParamType.String:
                default:
                        // Unknown types fall through to String, and an empty value becomes
                        // string.Empty.
                        if (string.IsNullOrEmpty(param.Value))
                        {
                            val = string.Empty;
                        }   
                        else
                        {
                            val = param.Value;
                        }                     
                    break;
            }
            
            // Add, not the indexer, so a duplicate parameter name throws ArgumentException instead
            // of overwriting.
            dic.Add(name, val);
        }
        #endregion
    }
}
