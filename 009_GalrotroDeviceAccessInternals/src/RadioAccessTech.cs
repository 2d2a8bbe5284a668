using Galrotro.Data;

namespace Galrotro.DeviceAccess.Internals
{
   public static class RadioAccessTech
   {
      /// <summary>
      /// The GUI has no 4G value, so LTE is shown as G3; all other types pass through
      /// unchanged.
      /// </summary>
      public static ConnectionType SendToGui(ConnectionType rat)
      {
         var result = rat;
         switch(rat)
         {
            case ConnectionType.LTE:
            {
               result = ConnectionType.G3;
               break;
            }
         }
         return result;
      }
   }
}
