using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Xml.Serialization;

namespace Galrotro.Platform
{
	/// <summary>
	/// Catalogue of localized texts (Locs element), written as a flat series of Loc elements.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class Localisations
	{
		#region Ctor

		/// <summary>
		/// The list starts empty, so lookups work before any XML is loaded into it.
		/// </summary>
		public Localisations()
		{
			LocList = new List<Localisation>();
		}

		#endregion //Ctor

		#region Public methods

		/// <summary>
		/// The localized entries.
		/// </summary>
		[XmlElement("Loc", typeof(Localisation))]
		public List<Localisation> LocList
		{
			get;
			set;
		}

		/// <summary>
		/// Returns the text with the given id for the language the program runs in
		/// (the UI culture that LanguageData sets). An entry for the full culture name (de-AT)
		/// wins over one for the language alone (de); without either the given text is returned.
		/// </summary>
		/// <param name="id">Id of the text.</param>
		/// <param name="text">Text used when no entry fits.</param>
		/// <returns>The localized text or <paramref name="text"/>.</returns>
		public string ReadLocalizedText(string id, string text)
		{
			if (LocList == null)
			{
				return text;
			}

			CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
			Localisation languageOnly = null;
			foreach (Localisation loc in LocList)
			{
				if (loc == null || loc.Id != id)
				{
					continue;
				}

				if (string.Equals(loc.Language, culture.Name, StringComparison.OrdinalIgnoreCase))
				{
					return loc.Text;
				}

				if (languageOnly == null && string.Equals(loc.Language, culture.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase))
				{
					languageOnly = loc;
				}
			}

			return languageOnly != null ? languageOnly.Text : text;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			if (LocList != null)
			{
				foreach (Localisation loc in LocList)
				{
					sb.Append(loc).Append(';');
				}
			}
			return sb.ToString();
		}

		#endregion //Public methods
	}
}
