/*
 * Picks the ping and test settings for one QoS server, main or backup, out of a QosDef and keeps
 * them as read-only values. The constructor chooses the MainServer or BackupServer block, plus its
 * matching file entry, by QosParamType. Any other type, or a null QosDef, leaves empty strings and
 * a latency of -1.
 */
using System;
using static Galrotro.Platform.OPCO;


namespace Galrotro.Core.Internals.ServiceManager
{
    internal class QosParam
    {
        private QosParamType m_type;
        private string m_strURL_Ping = String.Empty;
        private string m_strURL_Test = String.Empty;
        private string m_strPingPattern = String.Empty;
        /// <summary>
        /// Stays -1 whenever no server entry was read.
        /// </summary>
        private int m_nLatency = -1;

        #region Constructors

        public QosParam(QosParamType type, QosDef qosPrm)
        {
            // Returns before m_type is assigned, so SrvType then reports the enum's default value
            // instead of the requested type.
            if (qosPrm == null)
                return;
            m_type = type;
            if (m_type == QosParamType.MainSrv)
            {
                m_strURL_Ping = qosPrm.MainServer.Server;
                m_strPingPattern = qosPrm.MainServer.ResponsePattern;
                m_nLatency = qosPrm.MainServer.Latency;
                m_strURL_Test = qosPrm.MainServerFile;
            }
            else if (m_type == QosParamType.BackUpSrv)
            {
                m_strURL_Ping = qosPrm.BackupServer.Server;
                m_strPingPattern = qosPrm.BackupServer.ResponsePattern;
                m_nLatency = qosPrm.BackupServer.Latency;
                m_strURL_Test = qosPrm.BackupServerFile;
            }
            else // N/A
            {
                m_strURL_Ping = String.Empty;
                m_strURL_Test = String.Empty;
                m_strPingPattern = String.Empty;
                m_nLatency = -1;
            }
        }

        #endregion

        #region Public members

        public string URL_Ping { get { return m_strURL_Ping; } }
        public string URL_Test { get { return m_strURL_Test; } }
        public string PingPattern { get { return m_strPingPattern; } }
        public int Latency { get { return m_nLatency; } }

        public QosParamType SrvType { get { return m_type; } }

        #endregion
    }
}
