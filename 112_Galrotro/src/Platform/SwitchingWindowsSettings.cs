/*
 * Holds the options that decide which window the application switches to, stored as XML
 * attributes. A new instance is enabled and switches on startup. It starts with the auto-connect
 * window and uses the status view as its standard window. When read from XML, XmlSerializer runs
 * this constructor first, so any attribute missing from the XML keeps these defaults.
 */
using System;
using System.Xml.Serialization;
using Galrotro.Base.Contracts;
using Galrotro.Common;

namespace Galrotro.Platform
{
  [Serializable]
  public class SwitchingWindowsSettings
  {
    public SwitchingWindowsSettings()
    {
      Enabled = true;
      SwitchingMode = L0SwitchingMode.OnStartup;
      StartupWindow = L0StartupWindowType.AutoConnectWindow;
      StandardWindowType = L0StandardWindowType.StatusViewWindow;
    }

    /// <summary>
    /// When true, then the swithingwindow is enabled
    /// </summary>
    [XmlAttribute( "Enabled" )]
    public bool Enabled { get; set; }

    /// <summary>
    /// Switch on startup for autoconnect/statusview on each restart or activate on drag/drop if enabled="true" only
    /// </summary>
    [XmlAttribute( "SwitchingMode" )]
    public L0SwitchingMode SwitchingMode { get; set; }

    /// <summary>
    /// Switch on startup for autoconnect = 0 or switch for statusview = 1
    /// </summary>
    [XmlAttribute( "StartupWindow" )]
    public L0StartupWindowType StartupWindow { get; set; }

    /// <summary>
    /// Restart for the last visible window = 0 or restart for statusview = 1
    /// </summary>
    [XmlAttribute( "StandardWindowType" )]
    public L0StandardWindowType StandardWindowType { get; set; }

    /// <summary>
    /// Produces a single line of name=value pairs. Enabled is formatted through FormatHandler.TF,
    /// and the three enums print their member names.
    /// </summary>
    public override string ToString()
    {
      return " SwitchingWindowsSettings Enabled=" + FormatHandler.TF( this.Enabled ) +
               " StartupWindow=" + StartupWindow.ToString() + " StandardWindowType=" + StandardWindowType.ToString() +
               " SwitchingMode=" + SwitchingMode.ToString();
    }
  }
}
