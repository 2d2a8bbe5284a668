using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Galrotro.Common
{
    /// <summary>
    /// Deep copy of a [Serializable] object graph by a BinaryFormatter round trip.
    /// </summary>
    /// <typeparam name="T">type of the copied object</typeparam>
    public static class DeepClone<T>
    {
        /// <summary>
        /// Gives an independent copy of instance and of all it holds.
        /// </summary>
        /// <param name="instance">the object to copy</param>
        /// <returns>the copy</returns>
        public static T Clone(T instance)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, instance);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
