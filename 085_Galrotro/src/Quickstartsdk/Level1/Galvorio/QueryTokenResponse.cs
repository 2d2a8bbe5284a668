/*
 * Reads the token from a root element named response whose child element is the lowercase token.
 */
using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galvorio
{
	[XmlRoot(ElementName = "response")]
	public class QueryTokenResponse
	{
		///<summary>
		/// Token returned by device
		///</summary>
		[XmlElement(ElementName = "token")]
		public string Token
		{
			get;
			set;
		}
	}
}
