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
