/*
 * Holds the result of each session step, with one field for each SessionActionType member in the
 * same order, and each field typed by the result flags that step can report.
 */
namespace Galrotro.Core.Internals.ServiceManager
{
   /// <summary>
   /// As a struct it is copied whole on assignment, and its default value leaves every field at 0,
   /// which matches no named flag in any of these enums.
   /// </summary>
   internal struct SessionActionResults
   {
      internal ExtremelySimpleActionResult   determineRoutingResult;
      internal CheckAnchorPointResult        checkAnchorPoint1Result;
      internal CheckAnchorPointResult        checkAnchorPoint2Result;
      internal SimpleActionResult            skipAnchorPoint2Result;
      internal SimpleActionResult            openBrowserResult;
      internal CheckIntranetResult           checkIntranetResult;
      internal SetRoutingTableResult         setRoutingTableResult;
      internal ExtremelySimpleActionResult   resetRoutingTableResult;
      internal CheckQosResult                checkQosHighResult;
      internal CheckQosResult                checkQosLowResult;
      internal ExtremelySimpleActionResult   reCheckQosHighResult;
      internal ExtremelySimpleActionResult   reCheckQosLowResult;
      internal ExtremelySimpleActionResult   resetQosCheckResult;
   }
}
