#region Using Directives

using System.Xml.Serialization;

#endregion

namespace Galrotro.Jalnetia.Quickstartsdk.Galvorio
{
	/// <summary> Contains information about the command to configure the network
	/// </summary>
	[XmlRootAttribute(ElementName="request")]
	public class GalvorioNetworkRequest
	{
		/// <summary> Gets a string which represents the network attach mode in which the radio will operate in (1 = GSM, 2 = GPRS, 3 =  GSM/GPRS , 4 = WCDMA, 5 = WCDMA / GSM, 6 = WCDMA / GPRS , 7 = WCDMA / GSM / GPRS )
		/// </summary>
		[XmlElementAttribute] public string NetworkMode{get;set;}

		/// <summary> Gets a string which represents the network radio access technology in which the radio will operate in(0 = Set to automatic, 1 = GSM850 - One, 2 = EGSM900 - Two, 3 = DCS1800 - four, 4 = PCS1900 - eight, 5 = GSM850 / EGSM900 - three, 6 = GSM850 / DCS1800 - five, 7 = GSM850 / PCS1900 - nine, 8 = EGSM900 /  DCS1800 - six, 9 = EGSM900 / PCS1900 - ten)
		/// </summary>
		[XmlElementAttribute] public string NetworkBand{get;set;}

		/// <summary>
		/// The lowercase "token" element name must match what the modem expects.
		/// </summary>
		[XmlElementAttribute(ElementName="token")]
		public string Token{get;set;}
	}

	/// <summary> Contains information about the response to configure the network
	/// </summary>
	[XmlRootAttribute(ElementName="response")]
	public class GalvorioNetworkResponse
	{
		/// <summary>
		/// Gets a string which represents the network attach mode in which the radio will operate in (1 = GSM, 2 = GPRS, 3 =  GSM/GPRS , 4 = WCDMA, 5 = WCDMA / GSM, 6 = WCDMA / GPRS , 7 = WCDMA / GSM / GPRS )
		/// </summary>
		[XmlElementAttribute] public string NetworkMode{get;set;}

		/// <summary>  Gets a string which represents the network radio access technology in which the radio will operate in (0 = Set to automatic, 1 = GSM850 - One, 2 = EGSM900 - Two, 3 = DCS1800 - four, 4 = PCS1900 - eight, 5 = GSM850 / EGSM900 - three, 6 = GSM850 / DCS1800 - five, 7 = GSM850 / PCS1900 - nine, 8 = EGSM900 /  DCS1800 - six, 9 = EGSM900 / PCS1900 - ten) 
		/// </summary>
		[XmlElementAttribute] public string NetworkBand{get;set;}
	}

	[XmlRootAttribute(ElementName="request")]
	public class Dialup
	{
		/// <summary>
		/// Action is sent as a raw string; this class does not check its value.
		/// </summary>
		[XmlElementAttribute] public string Action{get;set;}
		
		[XmlElementAttribute(ElementName="token")]
		public string Token{get;set;}
	}

	/// <summary>
	/// This reply has the same fields as Network without Index, so it can be mapped the same way.
	/// </summary>
	[XmlRootAttribute(ElementName="response")]
	public class CurrentPlmn
	{
		[XmlElementAttribute] public string State{get;set;}

		[XmlElementAttribute] public string FullName{get;set;}

		[XmlElementAttribute] public string ShortName{get;set;}

		[XmlElementAttribute] public string Numeric{get;set;}

		[XmlElementAttribute] public string Rat{get;set;}
	}
}
