/*
 * Build kinds, each carrying a Description text that System.ComponentModel can read for display.
 */
namespace Galrotro.Data
{
  using System.ComponentModel;

  public enum BuildType
  {
    [Description("INT: Internal Build")]
    Int,
    [Description("RC: Release Candidate")]
    RC,
    [Description("RP: Repackage")]
    RP,
    /// <summary>
    /// PT is the Patch build, whose text names MaintainSettings as true.
    /// </summary>
    [Description("Patch: MaintainSettings is true.")]
    PT,
    [Description("Test: Internal Build")]
    Test,
    [Description("OEM Build")]
    OEM,
    [Description("OIT Build")]
    OIT,
    [Description("Corporate Build")]
    CRP
  } // ..enum

} // ..namespace
