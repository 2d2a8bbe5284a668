/*
 * Provides a fixed-capacity byte buffer for building and parsing device payloads. Writes append at
 * currentLength, and reads consume from readOffset. The two positions are independent, so a buffer
 * built with Add is read from the start unless ReadReset or Clear moves the read cursor. Integers
 * are stored little-endian as 32 bits, and GUIDs have their first three fields byte-swapped. Each
 * variable-length read rounds the cursor up to a 4-byte boundary. Size checks compare against the
 * array capacity and throw OverflowException rather than growing the array.
 */
using System;
using System.Text;

namespace MbnHelper
{
    internal class VsData
    {
        /// <summary>
        /// The array length is the fixed capacity. currentLength counts the bytes written, and
        /// readOffset is the index of the next byte to read.
        /// </summary>
        private byte[] vendorSpecificData;
        private int readOffset;
        private int currentLength;

        internal VsData(int size)
        {
            this.vendorSpecificData = new byte[size];
            this.readOffset = 0;
            this.currentLength = 0;
        }

        /// <summary>
        /// Copies the source, so later changes to it do not reach this buffer. The whole copy
        /// counts as written and is read from offset 0.
        /// </summary>
        internal VsData(Array array)
        {
            this.vendorSpecificData = new byte[array.Length];
            Buffer.BlockCopy(array, 0, this.vendorSpecificData, 0, array.Length);
            this.readOffset = 0;
            this.currentLength = array.Length;
        }

        internal byte[] Data
        {
            get
            {
                // Returns a new array trimmed to currentLength, so callers get only the written
                // bytes and cannot change the buffer through it.
                byte[] data = new byte[this.currentLength];
                Buffer.BlockCopy(this.vendorSpecificData, 0, data, 0, currentLength);

                return data;
            }
        }

        internal uint Maxlen
        {
            get { return (uint)this.vendorSpecificData.Length; }
        }

        internal uint Length
        {
            get { return (uint)this.currentLength; }
        }

        /// <summary>
        /// Zeroes the whole array, not just the written part, and rewinds both positions.
        /// </summary>
        internal void Clear()
        {
            this.readOffset = 0;
            this.currentLength = 0;
            Array.Clear(vendorSpecificData, 0, vendorSpecificData.Length);
        }

        internal void Add(uint data)
        {
            // Example: 0x12345678 is stored as the bytes 78 56 34 12.
            if (this.vendorSpecificData.Length < this.currentLength + 4)
            {
                throw new System.OverflowException("Add UInt32 " + this.vendorSpecificData.Length.ToString() +
                    "/" + this.currentLength.ToString() + "/4");
            }

            this.vendorSpecificData[this.currentLength++] = (byte)data;
            this.vendorSpecificData[this.currentLength++] = (byte)((data >> 8) & 0xff);
            this.vendorSpecificData[this.currentLength++] = (byte)((data >> 16) & 0xff);
            this.vendorSpecificData[this.currentLength++] = (byte)((data >> 24) & 0xff);
        }


        internal void Add(Guid data)
        {
            // For 00112233-4455-6677-8899-aabbccddeeff, ToByteArray yields 33 22 11 00 55 44 77 66
            // 88 99 and so on. After the swaps below, the buffer receives the bytes in text order:
            // 00 11 22 33 44 55 66 77 88 99.
            byte[] guid = data.ToByteArray();
            byte[] ucGuid = new byte[16];

            // MBN Lib uses First endian transformation in GUID type => it needs to get invert because it uses little endian
            ucGuid[3] = guid[0];
            ucGuid[2] = guid[1];
            ucGuid[1] = guid[2];
            ucGuid[0] = guid[3];

            ucGuid[5] = guid[4];
            ucGuid[4] = guid[5];

            ucGuid[7] = guid[6];
            ucGuid[6] = guid[7];

            ucGuid[8] = guid[8];
            ucGuid[9] = guid[9];
            ucGuid[10] = guid[10];
            ucGuid[11] = guid[11];
            ucGuid[12] = guid[12];
            ucGuid[13] = guid[13];
            ucGuid[14] = guid[14];
            ucGuid[15] = guid[15];

            // 16 bytes is already a multiple of 4, so alignment adds padding only if the buffer
            // was misaligned beforehand.
            Add(ucGuid, true);
        }


        internal void Add(byte[] data, bool allign)
        {
            if (this.vendorSpecificData.Length < this.currentLength + data.Length)
            {
                throw new System.OverflowException("Add byte[] " + this.vendorSpecificData.Length.ToString() +
                    "/" + this.currentLength.ToString() + "/" + data.Length.ToString());
            }

            Buffer.BlockCopy(data, 0, this.vendorSpecificData, this.currentLength, data.Length);
            this.currentLength += data.Length;

            // Zero bytes are added until currentLength is a multiple of 4. For example, 5 bytes
            // written at offset 16 end at 21 and are padded to 24.
            if (allign == true)
            {
                while ((this.currentLength & 3) != 0)
                {
                    this.vendorSpecificData[this.currentLength++] = 0;
                }
            }
        }


        /// <summary>
        /// Rewinds only the read cursor; written bytes and currentLength are kept.
        /// </summary>
        internal void ReadReset()
        {
            this.readOffset = 0;
        }

        internal uint ReadUInt32()
        {
            // The bound is the array capacity, not currentLength. Reading past the written data
            // therefore returns the zero bytes of the unused part instead of throwing.
            if (this.vendorSpecificData.Length < this.readOffset + 4)
            {
                throw new System.OverflowException("ReadUInt32 " + this.vendorSpecificData.Length.ToString() +
                    "/" + this.readOffset.ToString() + "/4");
            }

            // Assembles the value little-endian, the inverse of Add(uint).
            return (uint)(this.vendorSpecificData[this.readOffset++] & 0xff) |
                (uint)((this.vendorSpecificData[this.readOffset++] << 8) & 0xff00) |
                (uint)((this.vendorSpecificData[this.readOffset++] << 16) & 0xff0000) |
                (uint)((this.vendorSpecificData[this.readOffset++] << 24) & 0xff000000);
        }

        internal Guid ReadGuid()
        {
            if (this.vendorSpecificData.Length < this.readOffset + 16)
            {
                throw new System.OverflowException("ReadUInt32 " + this.vendorSpecificData.Length.ToString() +
                    "/" + this.readOffset.ToString() + "/16");
            }

            // Undoes the swaps made by Add(Guid), so the bytes match the layout expected by the
            // Guid constructor. The cursor then advances by exactly 16.
            byte[] b = new byte[16];

            b[0] = this.vendorSpecificData[this.readOffset + 3];
            b[1] = this.vendorSpecificData[this.readOffset + 2];
            b[2] = this.vendorSpecificData[this.readOffset + 1];
            b[3] = this.vendorSpecificData[this.readOffset + 0];
            b[4] = this.vendorSpecificData[this.readOffset + 5];
            b[5] = this.vendorSpecificData[this.readOffset + 4];
            b[6] = this.vendorSpecificData[this.readOffset + 7];
            b[7] = this.vendorSpecificData[this.readOffset + 6];
            b[8] = this.vendorSpecificData[this.readOffset + 8];
            b[9] = this.vendorSpecificData[this.readOffset + 9];
            b[10] = this.vendorSpecificData[this.readOffset + 10];
            b[11] = this.vendorSpecificData[this.readOffset + 11];
            b[12] = this.vendorSpecificData[this.readOffset + 12];
            b[13] = this.vendorSpecificData[this.readOffset + 13];
            b[14] = this.vendorSpecificData[this.readOffset + 14];
            b[15] = this.vendorSpecificData[this.readOffset + 15];

            this.readOffset += b.Length;

            Guid read = new Guid(b);
            return read;
        }

        internal Array ReadArray(int size)
        {
            if (this.vendorSpecificData.Length < this.readOffset + size)
            {
                throw new System.OverflowException("ReadArray " + this.vendorSpecificData.Length.ToString() +
                    "/" + this.readOffset.ToString() + "/" + size.ToString());
            }

            byte[] data = new byte[size];
            Buffer.BlockCopy(this.vendorSpecificData, this.readOffset, data, 0, size);
            this.readOffset += size;
            // Rounds up to a multiple of 4: an offset of 21 becomes 24, while 24 stays 24.
            this.readOffset = (this.readOffset + 3) & (~3);

            return data;
        }

        internal string ReadAsciiString(int size)
        {
            if (this.vendorSpecificData.Length < this.readOffset + size)
            {
                throw new System.OverflowException("ReadAsciiString " + this.vendorSpecificData.Length.ToString() +
                    "/" + this.readOffset.ToString() + "/" + size.ToString());
            }

            StringBuilder sb = new StringBuilder(size);

            while (size-- > 0)
            {
                // Each byte becomes the char with the same code, so bytes above 0x7F map to U+0080
                // to U+00FF rather than failing.
                sb.Append((char)this.vendorSpecificData[this.readOffset++]);
            }

            this.readOffset = (this.readOffset + 3) & (~3);

            return sb.ToString();
        }

        internal string ReadString(int size)
        {
            if (this.vendorSpecificData.Length < this.readOffset + size)
            {
                throw new System.OverflowException("ReadString " + this.vendorSpecificData.Length.ToString() +
                    "/" + this.readOffset.ToString() + "/" + size.ToString());
            }

            // UnicodeEncoding is UTF-16 little-endian, and size is counted in bytes, so 6 bytes
            // give 3 characters.
            Encoding enc = new UnicodeEncoding();

            string read = enc.GetString(this.vendorSpecificData, this.readOffset, size);

            this.readOffset += size;
            this.readOffset = (this.readOffset + 3) & (~3);

            return read;
        }
    }
}
