/*
 * Picks one server's QoS settings out of a QosDef: the ping URL, the expected response pattern,
 * the latency and the test file URL, for either the main or the backup server. Any other type
 * yields empty strings and a latency of -1. A null QosDef leaves those same defaults, with SrvType
 * at None.
 */
namespace Galrotro.BusinessLogic
{
    using Galrotro.Data.OPCO;

    internal class QoSParam
    {
        public enum Type
        {
            None,
            BackUpSrv,
            MainSrv
        }

        public string URL_Ping
        {
            get { return m_strURL_Ping; }
        }

        public string URL_Test
        {
            get { return m_strURL_Test; }
        }

        public string PingPattern
        {
            get { return m_strPingPattern; }
        }

        public int Latency
        {
            get { return m_nLatency; }
        }

        public Type SrvType
        {
            get { return m_type; }
        }

        private Type m_type;

        private string m_strURL_Ping = "";
        private string m_strURL_Test = "";
        private string m_strPingPattern = "";
        /// <summary>
        /// -1 marks that no server was selected.
        /// </summary>
        private int m_nLatency = -1;

        public QoSParam(Type type, QosDef qosPrm)
        {
            // Returning here skips the type assignment, so SrvType stays None, the enum's first
            // and default value.
            if (null == qosPrm)
            {
                return;
            }

            this.m_type = type;
            // Main and backup read the same four settings from their own server entry and file
            // URL; only the source differs.
            if (this.m_type == Type.MainSrv)
            {
                m_strURL_Ping = qosPrm.MainServer.Server;
                m_strPingPattern = qosPrm.MainServer.ResponsePattern;
                m_nLatency = qosPrm.MainServer.Latency;
                m_strURL_Test = qosPrm.MainServerFile;
            }
            else if (m_type == Type.BackUpSrv)
            {
                m_strURL_Ping = qosPrm.BackupServer.Server;
                m_strPingPattern = qosPrm.BackupServer.ResponsePattern;
                m_nLatency = qosPrm.BackupServer.Latency;
                m_strURL_Test = qosPrm.BackupServerFile;
            }
            else
            {
                m_strURL_Ping = "";
                m_strURL_Test = "";
                m_strPingPattern = "";
                m_nLatency = -1;
            }
        }
	}
}
