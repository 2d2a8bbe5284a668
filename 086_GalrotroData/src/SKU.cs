/*
 * Product editions, each with a Description text, such as "GlobalWiFi" for GWIFI.
 */
#region Defines

using System.ComponentModel;

#endregion Defines

namespace Galrotro.Data
{
  public enum SKU
  {
    [Description("Classic")]
    Classic,
    [Description("GlobalWiFi")]
    GWIFI,
    [Description("QuickStart")]
    QUICK
  } // ..enum
} // ..namespace
