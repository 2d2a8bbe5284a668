/*
 * Thirteen session steps, numbered 0 to 12 in the order declared; each one has a matching field in
 * SessionActionResults.
 */
namespace Galrotro.Core.Internals.ServiceManager
{
   internal enum SessionActionType
   {
      DetermineRouting,
      CheckAnchorPoint1,
      CheckAnchorPoint2,
      SkipAnchorPoint2,
      OpenBrowser,
      CheckIntranet,
      SetRoutingTable,
      ResetRoutingTable,
      CheckQosHigh,
      CheckQosLow,
      ReCheckQosHigh,
      ReCheckQosLow,
      ResetQosCheck,
   }
}
