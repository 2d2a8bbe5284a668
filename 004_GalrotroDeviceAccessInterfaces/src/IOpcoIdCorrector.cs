/*
 * Declares a single operation that returns a corrected string from a home op id and an IMSI.
 */
namespace Galrotro.DeviceAccess.Interfaces
{
   internal interface IOpcoIdCorrector
   {
      string CorrectLongerOpCos(string homeOpId, string imsi);
   }
}
