/*
 * Process-wide singleton that knows the current PLMN and can replace USSD traffic with canned
 * replies for testing. The constructor reads the PLMN from the VF_PLMN registry value and then the
 * test settings. ReadTestData turns simulation on only when a value named "Test" plus the plugin
 * name holds data, and its plmn entry then replaces the PLMN that Plugin uses. SendReceiveUssd
 * either forwards to the platform's remoting interface or, with simulation on, waits and returns
 * the canned reply. GetChildControls is a general helper that flattens a form's control tree.
 */
using System;
using Microsoft.Win32;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;
using System.Windows.Forms;

namespace Galrotro.Plugin.UssdDataBundle
{
    public class Simulation
    {
        #region Members

        /// <summary>
        /// Double-checked locking: the volatile instance is read without the lock on the fast path
        /// and checked again inside it, so only one Simulation is created.
        /// </summary>
        private static readonly object singletonLock = new object();
        private static volatile Simulation instance;
        /// <summary>
        /// Passing this value as simulatedReply makes SendReceiveUssd wait longer than its timeout.
        /// </summary>
        public const string Timeout = "*Timeout*";
        #endregion

        #region Properties
        public String Name { get; set; }
        public Boolean Enabled { get; set; }
        /// <summary>
        /// Starts true and is set to false only by a "c" entry in the test data.
        /// </summary>
        public Boolean Communication { get; set; }
        public String Plmn { get; set; }
        /// <summary>
        /// Value of VF_PLMN as read at creation; Plmn starts equal to it and may be replaced by
        /// test data.
        /// </summary>
        public String CurrentPlmn { get; set; }
        public String Response1 { get; set; }
        public String Response2 { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Any failure, including one in ReadTestData, is logged, and the partly set instance is
        /// still kept, because GetInstance stores whatever the constructor returns. An empty
        /// VF_PLMN leaves CurrentPlmn null and simulation off.
        /// </summary>
        private Simulation(String pluginName)
        {
            using (Tracer myTracer = new Tracer(pluginName))
            {
                try
                {
                    Name = pluginName;
                    Enabled = false;
                    Communication = true;
                    Plmn = String.Empty;
                    Response1 = String.Empty;
                    Response2 = String.Empty;
                    string currentPlmn = string.Empty;
                    string message = string.Empty;
                    //Read current PLMN
                    RegistryHandler.GetRegistryValue(RegistryHive.CurrentUser,
                                                     CommonStrings.RegistryKeyCurrentUser,
                                                     "VF_PLMN",
                                                     RegistryValueKind.String,
                                                     out currentPlmn,
                                                     out message);
                    if(string.IsNullOrEmpty(currentPlmn))
                    {
                        myTracer.WriteErrorLine("*DaBdlU*" + message);
                    }
                    else
                    {
                        CurrentPlmn = currentPlmn;
                        this.Plmn = currentPlmn;
                        ReadTestData(pluginName);
                    }
                    myTracer.WriteTraceLine("*DaBdlU*" + this.ToString());
                }
                catch (Exception exc)
                {
                    myTracer.WriteErrorLine(exc);
                }
            }
        }

        public void ReadTestData()
        {
            ReadTestData(Name);
        }
        /// <summary>
        /// The registry value is a '|'-separated list of key=value pairs with the case-insensitive
        /// keys plmn, r1, r2 and c; other keys are ignored. A value is cut at a further '=', so
        /// "r1=a=b" stores "a". Any non-empty registry value turns simulation on, even if no key
        /// matches, and an empty or missing one turns it off.
        /// </summary>
        private void ReadTestData(string pluginName)
        {
            string simulationData = string.Empty;
            //Read Test Data
            string message2;
            RegistryHandler.GetRegistryValue(RegistryHive.CurrentUser,
                                             CommonStrings.RegistryKeyCurrentUser,
                                             "Test" + pluginName,
                                             RegistryValueKind.String,
                                             out simulationData,
                                             out message2);
            if (!string.IsNullOrEmpty(simulationData))
            {
                string[] pairs = simulationData.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string pair in pairs)
                {
                    string[] entry = pair.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                    string key = entry[0];
                    string value = entry[1];
                    if (!String.IsNullOrEmpty(key))
                    {
                        switch (key.ToLowerInvariant())
                        {
                            case "plmn":
                                this.Plmn = value;
                                break;
                            case "r1":
                                this.Response1 = value;
                                break;
                            case "r2":
                                this.Response2 = value;
                                break;
                            case "c":
                                if (Platform.Tools.IsFalse(value))
                                {
                                    this.Communication = false;
                                }
                                break;
                        }
                    }
                }
                this.Enabled = true;
                return;
            }
            else
            {
                this.Enabled = false;
            }
        }

        /// <summary>
        /// The pluginName of the first call fixes Name and the registry value read; later calls
        /// with another name get the same instance.
        /// </summary>
        public static Simulation GetInstance(String pluginName)
        {
            if (instance == null)
            {
                lock (singletonLock)
                {
                    if (instance == null)
                    {
                        instance = new Simulation(pluginName);
                    }
                }
            }

            return instance;
        }


        /// <summary>
        /// USSD Send/Receive
        /// </summary>
        /// <param name="message">USSD message to send</param>
        /// <param name="timeout">customer timeout</param>
        /// <param name="ussdResultCode">Result on return</param>
        /// <returns>Response USSD message</returns>
        public string SendReceiveUssd(string message, Int32 timeout, String simulatedReply, out UssdResultCode ussdResultCode)
        {
            // A timeout under 3 seconds is raised to 3, and with simulation on it is always 3,
            // whatever the caller asked for. Simulated calls sleep timeout + 2 = 5 seconds for the
            // Timeout marker and timeout - 2 = 1 second otherwise. They then report Success with
            // simulatedReply followed by message, so reply "R" and message "M" give "RM".
            using (Tracer myTracer = new Tracer())
            {
                if (timeout < 3 || this.Enabled)
                {
                    timeout = 3;
                }
                if (!this.Enabled)
                {
                    return Platform.Utilities.RemotingInterface.SendReceiveUssd(USSD.Xml, message, timeout, out ussdResultCode);
                }
                else
                {
                    if (simulatedReply == Timeout)
                    {
                        //Wait longer than customer timeout
                        System.Threading.Thread.Sleep((timeout + 2) * 1000);
                    }
                    else
                    {
                        //Wait shorter than customer timeout
                        System.Threading.Thread.Sleep((timeout - 2) * 1000);
                    }
                    ussdResultCode = UssdResultCode.Success;
                    return simulatedReply + message;
                }
            }
        }

        /// <summary>
        /// Used for the trace at creation; the responses are appended only while simulation is
        /// enabled.
        /// </summary>
        public override string ToString()
        {
            string s = Name + ": Simulation enabled=" + this.Enabled + " for " + this.Plmn + "(Current=" + this.CurrentPlmn + ")";
            if( this.Enabled && !string.IsNullOrEmpty(this.Response1))
            {
                s += Environment.NewLine + this.Response1;
            }
            if( this.Enabled && !string.IsNullOrEmpty(this.Response2))
            {
                s += Environment.NewLine + this.Response2;
            }
            return s;
        }
        #endregion

        /// <summary>
        /// Returns ctrl followed by all its descendants, depth first with each parent before its
        /// children: a form holding a panel with a button gives form, panel, button.
        /// </summary>
        public static Control[] GetChildControls(Control ctrl)
        {
            System.Collections.ArrayList resultList = new System.Collections.ArrayList();

            //add me
            resultList.Add(ctrl);

            //add children
            foreach (Control child in ctrl.Controls)
            {
                resultList.AddRange(GetChildControls(child));
            }

            return (Control[])resultList.ToArray(typeof(Control));
        }

    }
}
