/*
 * Holds the USSD command strings and patterns for UltraCard, bound to XML attributes and shown as
 * an expandable object in property grids. Every string starts empty rather than null, Timeout
 * starts at 30, and Enabled defaults to false. Option is excluded from XML and hidden from the
 * grid, so an instance loaded from XML has Option set to USSD.Standard until code changes it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Galrotro.Common;
using Galrotro.Data;
using System.Xml.Serialization;
using Galrotro.LogEngine;

namespace Galrotro.Platform
{
  [TypeConverter( typeof( ExpandableObjectConverter ) )]
  [Serializable]
  public class UltraCardDef
  {
    public UltraCardDef()
    {
      Activate = string.Empty;
      Status = string.Empty;
      RequestMaster = string.Empty;
      RequestSlave = string.Empty;
      SetMaster = string.Empty;
      ActivateForSmsError = string.Empty;
      Timeout = 30;
      Option = USSD.Standard;
    }

    [XmlAttribute( "Enabled" )]
    public bool Enabled { get; set; }

    [XmlAttribute( "Activate" )]
    public string Activate { get; set; }

    [XmlAttribute( "Status" )]
    public string Status { get; set; }

    [XmlAttribute( "Timeout" )]
    public int Timeout { get; set; }

    [XmlAttribute( "RequestMaster" )]
    public string RequestMaster { get; set; }

    [XmlAttribute( "RequestSlave" )]
    public string RequestSlave { get; set; }

    [XmlAttribute( "SetMaster" )]
    public string SetMaster { get; set; }

    [XmlAttribute( "ActivateForSmsError" )]
    public string ActivateForSmsError { get; set; }

    [XmlIgnore]
    [Browsable( false )]
    public USSD Option { get; set; }

    public override string ToString()
    {
      // The result has two lines joined by Environment.NewLine. The first holds the state and
      // commands, with Enabled formatted through FormatHandler.TF; the second holds the patterns
      // and timeout.
      string result = string.Format( "UltraCard  {0} Activate={1} Status={2} Option={3}", FormatHandler.TF( Enabled ), Activate, Status, Option );
      result += Environment.NewLine + string.Format( "Pattern Master|Slave|Set={0}|{1}|{2}{3} Timeout={4}", RequestMaster, RequestSlave, SetMaster, ActivateForSmsError, Timeout.ToString() );
      return result;
    }

  }
}
