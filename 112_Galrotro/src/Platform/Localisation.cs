/*
 * Holds one localized text, its language, id and text, which XmlSerializer maps to the attributes
 * Lang, Id and Text.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Galrotro.Platform
{
	[Serializable]
	[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class Localisation
	{
		#region Private fields
		#endregion //Private fields

		#region Ctor

		/// <summary>
		/// A parameterless constructor is needed for XML serialization; the properties start empty
		/// instead of null.
		/// </summary>
		public Localisation()
		{
			Language=string.Empty;
			Id=string.Empty;
			Text=string.Empty;
		}

		public Localisation(string lang, string id, string text)
		{
			Language = lang;
			Id = id;
			Text = text;
		}

		public override string ToString()
		{
			// For example, "fr", "Save" and "Enregistrer" give "fr:Save=Enregistrer".
			return Language + ":" + Id + "=" + Text;
		}
		#endregion //Ctor

		#region Public methods

		[XmlAttribute("Lang")]
		public string Language
		{
			get;
			set;
		}

		[XmlAttribute("Id")]
		public string Id
		{
			get;
			set;
		}

		[XmlAttribute("Text")]
		public string Text
		{
			get;
			set;
		}
		#endregion //Public methods

		#region Private methods
		#endregion //Private methods

		#region Public_
		#endregion //Publc_
		#region Protected_
		#endregion //Protected_
		#region Private_
		#endregion //Private_

	}
}
