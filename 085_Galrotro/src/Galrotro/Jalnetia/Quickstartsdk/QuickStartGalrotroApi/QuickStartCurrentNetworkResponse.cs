/*
 * Maps the device's reply to a current-network query: the root carries either the CurrentNetwork
 * data or an Error. Convert turns the nested Network into QsCurrentNetworkData.
 */
using System;
using System.Xml.Serialization;
using Quickstartsdk.Level0;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    [XmlRoot("QuickStart")]
    public class VfQuickStartCurrentNetworkResponseSelect
    {
        [XmlElement]        
        public QuickStartCurrentNetwork CurrentNetwork { get; set; }

        [XmlElement]        
        public QuickStartError Error { get; set; }
    }

    public class QuickStartCurrentNetworkResponseSelect
    {
        [XmlElement]
        public Network Network { get; set; }

        /// <summary>
        /// Requires Network to be non-null. Copies the fields one to one, except that Roaming
        /// becomes a bool and SignalStrength becomes an int.
        /// </summary>
        internal QsCurrentNetworkData Convert()
        {
            QsCurrentNetworkData data = new QsCurrentNetworkData();
            
            data.CellId = Network.CellID;
            data.DataDownload = Network.DataTransfetBytesDownload;
            data.DataUpload = Network.DataTransfetBytesUpload;
            data.Lac = Network.LAC;
            data.Name = Network.OperatorFullName;
            data.CarrierId = Network.PLMN;
            data.RncId = Network.RncID;
            data.Roaming = (Network.Roaming == QsBool.True);
            // int.Parse throws on null or non-numeric text; for example, "-71" gives -71. The
            // network handler catches the exception and returns null.
            data.SignalStrength = int.Parse(Network.SignalStrength);            
            data.State = Network.State;

            return data;
        }
    }

    public class QuickStartCurrentNetworkResponseUpdate
    {
    }    
}
