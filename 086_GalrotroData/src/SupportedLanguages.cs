#region Defines


#endregion Defines

namespace Galrotro.Data
{
  /// <summary>
  /// describes supported values of the .NET language list
  /// but only the once we actually require. 
  /// Some supported languages are probably missing.
  /// </summary>
  public enum SupportedLanguages
  {
    /// <summary>
    /// Apart from 0, each value is a Windows locale identifier, so a value can be converted into a
    /// CultureInfo.
    /// </summary>
    UseDefaultLanguage = 0,
    Albanian = 1052,
    Arabic = 3073,
    Azeri = 1068,
    Bulgarian = 1026,
    Chinese_HongKong = 3076,
    Chinese_Taiwan = 1028,
    Croatian = 1050,
    Czech = 1029,
    Danish = 1030,
    Dutch = 1043,
    Dutch_Belgium = 2067,
    English = 2057,
    Estonian = 1061,
    Finnish = 1035,
    French = 1036,
    French_Belgium = 2060,
    German = 1031,
    Greek = 1032,
    Hungarian = 1038,
    Italian = 1040,
    Latvian = 1062,
    Lithuanian = 1063,
    SlavicMacedonian = 1071,
    Norwegian = 1044,
    Portuguese = 2070,
    Romanian = 1048,
    Russian = 1049,
    Slovenian = 1060,
    Spanish = 1034,
    Swedish = 1053,
    Turkish = 1055
  } // ..enum
} // ..namespace
