using System;
using System.Xml.Serialization;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Data;

namespace Galrotro.Platform
{
  /// <summary>
  /// represents the Limit element of LimitService.
  /// </summary>
  [Serializable()]
  [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
  public class Limit : IL0Limit
  {
    #region c'tor
    /// <summary>
    /// Initializes a new instance of the <see cref="Limit"/> class.
    /// </summary>
    public Limit()
    {
        // Defaults: cycle starts on day 1, data limit 512, time limit 5, data limit in use,
        // prevent off. The warn flags start false.
        StartDay = 1;
        Prevent = TFU.False;
        UseData = true;
        Data = 512;
        Time = 5;
    }

    #region Overrides of Object

    /// <summary>
    /// ToString
    /// </summary>
    /// <returns>string</returns>
    public override string ToString()
    {
        // Diagnostic text only; the format is not parsed back.
        return "  Data=" + Data +
            ";Time=" + Time +
            " UseData=" + FormatHandler.TF(UseData) +
            " Prevent|WarnBefore|When=" + Prevent + "|" +
            FormatHandler.TF(WarnBefore) + "|" +
            FormatHandler.TF(WarnWhen) + " " + StartDay;
    }

    #endregion

    #endregion

    #region IL0Limit Members
    /// <summary>
    /// Gets or sets the data.
    /// </summary>
    /// <value>The data.</value>.
    [XmlAttribute("Data")]
    public long Data { get; set; }

    /// <summary>
    /// Gets or sets the time.
    /// </summary>
    /// <value>The time.</value>.
    [XmlAttribute("Time")]
    public long Time { get; set; }

    /// <summary>
    /// Gets or sets the use data.
    /// </summary>
    /// <value>The use data.</value>.
    [XmlAttribute("UseData")]
    public bool UseData { get; set; }

    /// <summary>
    /// Gets or sets the prevent.
    /// </summary>
    /// <value>The prevent.</value>.
    [XmlAttribute("Prevent")]
    public TFU Prevent { get; set; }

    /// <summary>
    /// Gets or sets the warn before.
    /// </summary>
    /// <value>The warn before.</value>.
    [XmlAttribute("WarnBefore")]
    public bool WarnBefore { get; set; }

    /// <summary>
    /// Gets or sets the warn when.
    /// </summary>
    /// <value>The warn when.</value>.
    [XmlAttribute("WarnWhen")]
    public bool WarnWhen { get; set; }

    /// <summary>
    /// Gets or sets the start day.
    /// </summary>
    /// <value>The start day.</value>.
    [XmlAttribute("StartDay")]
    public int StartDay { get; set; }
    #endregion
   }
}
