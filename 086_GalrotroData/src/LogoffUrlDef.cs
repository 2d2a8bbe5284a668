using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel;
using Galrotro.Platform;

namespace Galrotro.Data
  {
  [Serializable()]
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class LogoffUrlDef
    {
    private List<UrlDef> urls;

    /// <summary>
    /// Each entry is serialized as a repeated Url element with no wrapper element.
    /// </summary>
    [XmlElement("Url", typeof(UrlDef))]
    public List<UrlDef> Url
      {
      get { return urls; }
      // The setter accepts null, and enumerating or printing then throws; ToString catches that,
      // GetEnumerator does not.
      set { urls = value; }
      }

    /// <summary>
    /// Constructor that create an empty list of Logoff Urls.
    /// </summary>
    public LogoffUrlDef()
      {
      urls = new List<UrlDef>();
      }

    /// <summary>
    /// Returns an enumerator over all LogoffUrls in the data structure.
    /// </summary>
    /// <remarks>
    /// The enumerator is ordered as the URLs are read from the XML file.
    /// </remarks>
    public IEnumerator<UrlDef> GetEnumerator()
      {
      // Yields the live list in order; changing the list while enumerating throws.
      foreach (UrlDef d in urls)
	{
	yield return d;
	}
      }

    public override string ToString()
      {
      try
	{
	StringBuilder builder = new StringBuilder();
	foreach (UrlDef urlDef in urls)
	  {
	  // One line per URL, each indented by two spaces.
	  builder.AppendLine("  Url=" + urlDef.ToString());
	  }
	return builder.ToString();
	}
      catch (Exception e)
	{
	// Returns error text instead of throwing, so ToString is usable in logging.
	return "LogoffUrls=" + e.ToString();
	}
      }
    }
  }
