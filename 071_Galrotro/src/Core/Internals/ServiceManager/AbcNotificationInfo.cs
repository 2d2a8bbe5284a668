/*
 * Holds the kind of a connection notification together with the first connection being established
 * and the first being broken, and turns them into one line of text. A caller fills everything
 * through the constructor and reads it through IL2AbcNotificationInfo.
 */
using System;
using System.Text;

using Galrotro.Core.Contracts;

namespace Galrotro.Core.Internals.ServiceManager
{
   // Further information for connection related events.
   internal class AbcNotificationInfo
      : IL2AbcNotificationInfo
   {
      /// <summary>
      /// The setters are private, so the values cannot change after the constructor runs.
      /// </summary>
      public L2AbcNotificationType Type         { get; private set; }
      public IL2Connection         FirstBeingEstablished { get; private set; }
      public IL2Connection         FirstBeingBroken      { get; private set; }

      /// <summary>
      /// Stores the arguments as given without checks; either connection may be null, and ToString
      /// allows for that.
      /// </summary>
      internal AbcNotificationInfo(L2AbcNotificationType type,
                                   IL2Connection firstBeingEstablished,
                                   IL2Connection firstBeingBroken)
      {
         Type = type;
         FirstBeingEstablished = firstBeingEstablished;
         FirstBeingBroken = firstBeingBroken;
      }

      /// <summary>
      /// Builds one line and leaves a label without a name when its connection is null; for
      /// example, Type Foo with C1 established and nothing broken gives
      /// "ActionNotificationEventArgs: Type=Foo; BeingEstablished:  C1 BeingBroken:".
      /// </summary>
      public override string ToString()
      {
         // An exception thrown while building, such as one from a connection's Name, is caught,
         // and the fixed prefix plus its message is returned instead.
         try
         {
            // 160 is only the starting capacity; the builder grows if the names are longer.
            StringBuilder sb = new StringBuilder(160);
            sb.Append("ActionNotificationEventArgs: Type=").Append(Type.ToString());
            sb.Append("; BeingEstablished:");
            if (FirstBeingEstablished != null) { sb.Append("  ").Append(FirstBeingEstablished.Name); }
            sb.Append(" BeingBroken:");
            if (FirstBeingBroken != null) { sb.Append("  ").Append(FirstBeingBroken.Name); }

            return sb.ToString();
         }
         catch (Exception ex) { return "ActionNotificationEventArgs: " + ex.Message.ToString(); }
      }
   }
}
