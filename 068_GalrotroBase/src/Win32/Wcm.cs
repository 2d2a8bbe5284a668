using System.Text;


namespace Galrotro.Base.Win32
{
    /// <summary>
    /// Writes connection-cost, data-plan and policy structures as indented text into m_Sb.
    /// </summary>
    public class Wcm
    {
        private static object m_lockObject = new object();

        ///////////////////////////////////////////////////////////////////////////////
        // Members                                                                    /
        private StringBuilder m_Sb;

        private const int wcm_global_property_domain_policy = 0;
        private const int wcm_global_property_minimize_policy = 1;
        private const int wcm_global_property_roaming_policy = 2;
        private const int wcm_global_property_powermanagement_policy = 3;
        private const int wcm_intf_property_connection_cost = 4;
        private const int wcm_intf_property_dataplan_status = 5;

        //------------------------------------------------------------------------------
        /// <summary>
        /// Returns the global connection-manager policies and, for each wireless and mobile
        /// broadband interface, its connection cost and data-plan status as indented text. A value
        /// the system cannot give is written as its error.
        /// </summary>
        public string Print()
        {
            lock (m_lockObject)
            {
                m_Sb = new StringBuilder();
                PrintPolicy(0, "DomainPolicy", wcm_global_property_domain_policy);
                PrintPolicy(0, "MinimizePolicy", wcm_global_property_minimize_policy);
                PrintPolicy(0, "RoamingPolicy", wcm_global_property_roaming_policy);
                PrintPolicy(0, "PowerManagementPolicy", wcm_global_property_powermanagement_policy);

                foreach (System.Net.NetworkInformation.NetworkInterface networkInterface in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                {
                    System.Net.NetworkInformation.NetworkInterfaceType type = networkInterface.NetworkInterfaceType;
                    if (type != System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211 &&
                        type != System.Net.NetworkInformation.NetworkInterfaceType.Wwanpp &&
                        type != System.Net.NetworkInformation.NetworkInterfaceType.Wwanpp2)
                    {
                        continue;
                    }
                    System.Guid interfaceId;
                    if (!System.Guid.TryParse(networkInterface.Id, out interfaceId))
                    {
                        continue;
                    }

                    m_Sb.AppendFormat("Interface {0} {1}:", interfaceId, networkInterface.Description);
                    m_Sb.AppendLine();
                    _WCM_CONNECTION_COST_DATA costData;
                    if (QueryProperty(1, "ConnectionCost", interfaceId, wcm_intf_property_connection_cost, out costData))
                    {
                        PrintConnectionCostData(1, costData);
                    }
                    _WCM_DATAPLAN_STATUS dataplanStatus;
                    if (QueryProperty(1, "DataplanStatus", interfaceId, wcm_intf_property_dataplan_status, out dataplanStatus))
                    {
                        m_Sb.AppendFormat("{0}DataplanStatus:", Cmodule.IndentString(1));
                        m_Sb.AppendLine();
                        PrintDataplanStatus(2, dataplanStatus);
                    }
                }

                return m_Sb.ToString();
            }
        }

        //------------------------------------------------------------------------------
        private void PrintPolicy(int indent, string name, int property)
        {
            _WCM_POLICY_VALUE policyValue;
            if (QueryProperty(indent, name, null, property, out policyValue))
            {
                m_Sb.AppendFormat("{0}{1}:", Cmodule.IndentString(indent), name);
                m_Sb.AppendLine();
                PrintPolicyValue(indent + 1, policyValue);
            }
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// Queries one property (of the interface, or a global one for null) with no profile name;
        /// a failure is written into the text and gives false.
        /// </summary>
        private unsafe bool QueryProperty<T>(int indent, string name, System.Guid? interfaceId, int property, out T value) where T : struct
        {
            value = default(T);
            uint dwDataSize = 0;
            byte* pData = null;
            uint dwWinError;
            try
            {
                if (interfaceId.HasValue)
                {
                    System.Guid guid = interfaceId.Value;
                    dwWinError = WcmQueryProperty(&guid, null, property, null, &dwDataSize, &pData);
                }
                else
                {
                    dwWinError = WcmQueryProperty(null, null, property, null, &dwDataSize, &pData);
                }
            }
            catch (System.Exception e)
            {
                Win32Common.LogError(e.ToString());
                m_Sb.AppendFormat("{0}{1}: {2}", Cmodule.IndentString(indent), name, e.Message);
                m_Sb.AppendLine();
                return false;
            }

            if (dwWinError != 0 || pData == null)
            {
                m_Sb.AppendFormat("{0}{1}: error {2}", Cmodule.IndentString(indent), name, dwWinError);
                m_Sb.AppendLine();
                return false;
            }

            try
            {
                value = (T)System.Runtime.InteropServices.Marshal.PtrToStructure(new System.IntPtr(pData), typeof(T));
                return true;
            }
            finally
            {
                WcmFreeMemory(pData);
            }
        }

        [System.Runtime.InteropServices.DllImport("wcmapi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern unsafe uint WcmQueryProperty(System.Guid* pInterface, string strProfileName, int property, void* pReserved, uint* pdwDataSize, byte** ppData);

        [System.Runtime.InteropServices.DllImport("wcmapi.dll")]
        private static extern unsafe void WcmFreeMemory(void* pMemory);
        //------------------------------------------------------------------------------
        private void PrintBillingCycleInfo(int indent, WCM_BILLING_CYCLE_INFO val)
        {
            m_Sb.AppendFormat("{0}StartDate={1}", Cmodule.IndentString(indent), Cmodule.FileTimeToString(val.StartDate));
            m_Sb.AppendLine();
            m_Sb.AppendFormat("{0}Duration={1}", Cmodule.IndentString(indent), Cmodule.TimeIntervalToString(val.Duration));
            m_Sb.AppendLine();
            // Booleans are written in lower case, "true"/"false", which differs from
            // bool.ToString's "True"/"False". The same applies in PrintPolicyValue.
            string sReset = (val.Reset ? "true" : "false");
            m_Sb.AppendFormat("{0}Reset={1}", Cmodule.IndentString(indent), sReset);
            m_Sb.AppendLine();
        }

        //------------------------------------------------------------------------------
        private void PrintConnectionCostData(int indent, _WCM_CONNECTION_COST_DATA val)
        {
            // The raw cost is shown in unpadded hex, followed by its decoded text. For example, a
            // value of 1 prints "0x1, …".
            m_Sb.AppendFormat("{0}ConnectionCost=0x{1:X}, {2}", Cmodule.IndentString(indent), val.ConnectionCost, Cmodule.ConnectionCostToString(val.ConnectionCost));
            m_Sb.AppendLine();
            m_Sb.AppendFormat("{0}CostSource={1}, {2}", Cmodule.IndentString(indent), val.CostSource, Cmodule.CostSourceToString(val.CostSource));
            m_Sb.AppendLine();
        }

        //------------------------------------------------------------------------------
        private void PrintDataplanStatus(int indent, _WCM_DATAPLAN_STATUS val)
        {
            m_Sb.AppendFormat("{0}UsageData:", Cmodule.IndentString(indent));
            m_Sb.AppendLine();
            // Nested structures go one level deeper than their heading. With indent 2, the
            // UsageData and BillingCycle fields print at level 3.
            int indent_1 = indent + 1;
            PrintUsageData(indent_1, val.UsageData);
            // Limits and bandwidths are printed exactly as stored, with no unit conversion.
            m_Sb.AppendFormat("{0}DataLimitInMegabytes={1}", Cmodule.IndentString(indent), val.DataLimitInMegabytes);
            m_Sb.AppendLine();
            m_Sb.AppendFormat("{0}InboundBandwidthInKbps={1}", Cmodule.IndentString(indent), val.InboundBandwidthInKbps);
            m_Sb.AppendLine();
            m_Sb.AppendFormat("{0}OutboundBandwidthInKbps={1}", Cmodule.IndentString(indent), val.OutboundBandwidthInKbps);
            m_Sb.AppendLine();
            m_Sb.AppendFormat("{0}BillingCycle:", Cmodule.IndentString(indent));
            m_Sb.AppendLine();
            PrintBillingCycleInfo(indent_1, val.BillingCycle);
            m_Sb.AppendFormat("{0}MaxTransferSizeInMegabytes={1}", Cmodule.IndentString(indent), val.MaxTransferSizeInMegabytes);
            m_Sb.AppendLine();
            m_Sb.AppendFormat("{0}Reserved={1}", Cmodule.IndentString(indent), val.Reserved);
            m_Sb.AppendLine();
        }

        //------------------------------------------------------------------------------
        private void PrintUsageData(int indent, _WCM_USAGE_DATA val)
        {
            m_Sb.AppendFormat("{0}UsageInMegabytes={1}", Cmodule.IndentString(indent), val.UsageInMegabytes);
            m_Sb.AppendLine();
            m_Sb.AppendFormat("{0}LastSyncTime={1}", Cmodule.IndentString(indent), Cmodule.FileTimeToString(val.LastSyncTime));
            m_Sb.AppendLine();
        }

        //------------------------------------------------------------------------------
        private void PrintPolicyValue(int indent, _WCM_POLICY_VALUE val)
        {
            string sValue = (val.Value ? "true" : "false");
            m_Sb.AppendFormat("{0}fValue={1}", Cmodule.IndentString(indent), sValue);
            m_Sb.AppendLine();
            string sIsGroupPolicy = (val.IsGroupPolicy ? "true" : "false");
            m_Sb.AppendFormat("{0}fIsGroupPolicy={1}", Cmodule.IndentString(indent), sIsGroupPolicy);
            m_Sb.AppendLine();
        }
    }
}
