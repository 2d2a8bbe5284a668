using Galrotro.Data;

namespace Galrotro.DeviceAccess.Internals
{
   public static class RadioAccessTech
   {
      /// <summary>
      /// The GUI has no 4G value, so Cellular4G is shown as ThreeG; all other types pass through
      /// unchanged.
      /// </summary>
      public static ConnectionType SendToGui(ConnectionType rat)
      {
         var result = rat;
         switch(rat)
         {
            case ConnectionType.Cellular4G:
            {
               result = ConnectionType.ThreeG;
               break;
            }
         }
         return result;
      }
   }
}
