namespace Galrotro.Data
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Runtime.Serialization.Formatters.Binary;

    /// <summary>
    /// Provides formatting, caller lookup and cloning helpers.
    /// </summary>
    internal static class Utilities
    {
        /// <summary>
        /// Converts DateTime to a format showing the extended time values (HH:mm:ss.fff)
        /// </summary>
        /// <param name="time">This is the datetime to convert.</param>
        /// <returns>Time as HH:mm:ss.fff</returns>
        [DebuggerStepThrough]
        internal static string FormatHHmmssfff(DateTime time)
        {
            char[] array = new char[12];
            // 0x2710 is 10000, the number of ticks per millisecond. Only the time of day survives:
            // hours wrap at 24 and the date is dropped. For example, 13:05:09.042 gives
            // "13:05:09.042", with each field zero-padded to its width.
            long ticks = time.Ticks / 0x2710L;
            int milliseconds = (int) (ticks % 1000L);
            ticks /= 1000L;
            int seconds = (int) (ticks % 60L);
            ticks /= 60L;
            int minutes = (int) (ticks % 60L);
            ticks /= 60L;
            int hours = (int) (ticks % 24L);
            array[2] = array[5] = ':';
            array[8] = '.';
            array[0] = (char) ('0' + (hours / 10));
            array[1] = (char) ('0' + (hours % 10));
            array[3] = (char) ('0' + (minutes / 10));
            array[4] = (char) ('0' + (minutes % 10));
            array[6] = (char) ('0' + (seconds / 10));
            array[7] = (char) ('0' + (seconds % 10));
            array[9] = (char) ('0' + (milliseconds / 100));
            array[10] = (char) ('0' + ((milliseconds % 100) / 10));
            array[11] = (char) ('0' + (milliseconds % 10));
            return new string(array);
        }

        /// <summary>
        /// Works with <see cref="StackTrace"/> and decodes the stack.
        /// Constructed format: Class:Method
        /// </summary>
        /// <returns>Something like Class:Method</returns>
        [DebuggerStepThrough]
        internal static string GetCaller()
        {
            string caller;
            try
            {
                // Frame 0 is GetCaller and frame 1 is its caller, so frame 2 is whoever called
                // that method. A missing frame or method throws, and the result is then "?:?".
                MethodBase method = new StackTrace(false).GetFrame(2).GetMethod();
                string fullName = method.DeclaringType.FullName;
                char[] separator = new char[] { '.' };
                string[] parts = fullName.Split(separator);
                int length = parts.Length;
                if (length > 1)
                {
                    // Keeps only the last dotted segment, e.g. "Galrotro.Data.States" with method
                    // Reset gives "States:Reset".
                    fullName = parts[length - 1];
                }
                caller = fullName + ":" + method.Name;
            }
            catch (Exception)
            {
                caller = "?:?";
            }
            return caller;
        }

        /// <summary>
        /// Simple deep cloning algorithm - T must be serializable per se and also every public child node's type! No interface
        /// etc. is allowed.
        /// </summary>
        /// <typeparam name="T">Type of class - must be serializable</typeparam>
        /// <param name="instance">An instance of this type</param>
        /// <returns>The deep clone</returns>
        internal static T Clone<T>(T instance) where T: class, new()
        {
            // Deep copy by a BinaryFormatter round trip. Every reachable type must be
            // [Serializable], or Serialize throws SerializationException. Members marked
            // NonSerialized, such as event fields, come back empty. 0x1000 is a 4096-byte starting
            // capacity that grows as needed.
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream ms = new MemoryStream(0x1000);
            formatter.Serialize(ms, instance);
            ms.Flush();
            ms.Position = 0L;
            T clone = (T) formatter.Deserialize(ms);
            ms.Dispose();
            return clone;
        }

        /// <summary>
        /// Convert boolean to of 'T' or 'F'
        /// </summary>
        internal static string TF(bool trueFalse)
        {
            return (trueFalse ? "T" : "F");
        }
    }
}
