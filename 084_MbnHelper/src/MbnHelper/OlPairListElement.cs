namespace MbnHelper
{
    /// <summary>
    /// Offset and size pair referencing data in an information buffer
    /// </summary>
    class OlPairListElement
    {
        /// <summary>
        /// Offset counts the number of bytes between the beginning of the
        /// information buffer of the structure and the data, starting with 0 at the first byte.
        /// </summary>
        internal uint Offset { get; set; }

        /// <summary>
        /// Size gives the size of the data referenced by offset in bytes.
        /// </summary>
        internal uint Size { get; set; }

        /// <summary>
        /// Offset and size are in bytes. For example, (8, 4) covers bytes 8 to 11 of the buffer.
        /// </summary>
        internal OlPairListElement(uint offset, uint size)
        {
            Offset = offset;
            Size = size;
        }
    }
}
