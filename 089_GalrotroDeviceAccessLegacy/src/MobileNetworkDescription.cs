/*
 * Holds one mobile network's carrier id, name, radio access technology and status, exposed through
 * IL1MobileNetworkDescription. Code outside this assembly can only read these values, because the
 * setters are internal.
 */
using System.Text;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Legacy
{
   internal class MobileNetworkDescription : IL1MobileNetworkDescription
   {
      #region IL1MobileNetworkDescription Members
      public int CarrierId { get; internal set; }

      public string Name { get; internal set; }

      public ConnectionType RadioAccessTechnology{ get; internal set; }

      public L1NetworkStatus Status { get; internal set; }

      public override string ToString()
      {
         // Builds a bracketed, semicolon-separated text, e.g. CarrierId 7 and Name Net give
         // [CarrierId=7;Name=Net;...]. A null Name is formatted as empty.
         StringBuilder description = new StringBuilder ("[CarrierId=");
         description.AppendFormat ("{0};Name={1};RadioAccessTechnology={2};Status={3}]",
            this.CarrierId, this.Name, this.RadioAccessTechnology, this.Status);
         return (description.ToString());
      }
      #endregion
   }
}
