/*
 * Turns the XML reply to a PLMN list query into NetworkDescription objects for the SDK, and
 * declares the XML shapes for that reply, for an error reply and for one network entry. The device
 * reply is read into QueryPlmnListResponse, whose Networks array holds one Network per operator
 * with every field still a string. Convert then maps each entry to a NetworkDescription,
 * translating the Rat and State codes into the SDK enums.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;
using CommonObjects.Level0;
using Galrotro.Jalnetia.Contracts;

namespace Galrotro.Jalnetia.Quickstartsdk.Galvorio
{
    [XmlRootAttribute(ElementName="response")]
    public class QueryPlmnListResponse
    {
        /// <summary> NetworkDescription List
        /// </summary>
        [XmlArrayAttribute]public Network[] Networks {get;set;}

        /// <summary>
        /// Returns null, not an empty list, when the reply holds no networks, so callers must check
        /// for null. Otherwise the result has one description per entry, in the device's order.
        /// </summary>
        internal List<NetworkDescription> Convert()
        {
            if ( this.Networks == null || this.Networks.Length == 0 )
            {
                return null;
            }

            List<NetworkDescription> retVal = new List<NetworkDescription>();

            foreach (Network network in this.Networks)
            {
                NetworkDescription networkDescription = new NetworkDescription();

                networkDescription.CarrierId = network.Numeric;
                networkDescription.Name = network.ShortName;

                // Only Rat "2" counts as WCDMA, and every other value, including unknown ones, is
                // reported as GPRS. For example, an entry with Rat "2" and State "3" becomes a
                // WCDMA network with status Current.
                if ( network.Rat.Equals("2") )
                {
                    networkDescription.RadioAccessTechnology = JalnetiaRadioAccessTechnology.Wcdma;
                }
                else
                {
                    networkDescription.RadioAccessTechnology = JalnetiaRadioAccessTechnology.Gprs;
                }

                // State codes outside "1" to "3", including null, fall through to Unknown.
                switch ( network.State )
                {
                    case "1":
                        networkDescription.Status = JalnetiaNetworkStatus.Forbidden;
                        break;
                    case "2":
                        networkDescription.Status = JalnetiaNetworkStatus.Available;
                        break;
                    case "3":
                        networkDescription.Status = JalnetiaNetworkStatus.Current;
                        break;
                    default:
                        networkDescription.Status = JalnetiaNetworkStatus.Unknown;
                        break;
                }

                retVal.Add(networkDescription);
            }

            return retVal;
        }
    }

    [XmlRootAttribute(ElementName="error")]
    public class ErrorResponse
    {
         [XmlElementAttribute(ElementName="code")] public string Code{get;set;}
         [XmlElementAttribute(ElementName="message")] public string Message{get;set;}
    }

    /// <summary>
    /// One network entry in the PLMN list; Index and FullName are read but Convert does not use
    /// them.
    /// </summary>
    public class Network
    {
        [XmlElementAttribute] public string Index{get;set;}

        [XmlElementAttribute] public string State{get;set;}

       [XmlElementAttribute] public string FullName{get;set;}

       [XmlElementAttribute] public string ShortName{get;set;}

       [XmlElementAttribute] public string Numeric{get;set;}

       [XmlElementAttribute] public string Rat{get;set;}
    }
}
