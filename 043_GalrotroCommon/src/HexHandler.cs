using System;
using System.Text;

namespace Galrotro.Common
{
    /// <summary>
    /// Methods for converting byte arrays to hex strings and vice versa.
    /// </summary>
    public static class HexHandler
    {
        /// <summary>
        /// Returns true when digit is a digit (0-9) else false.
        /// </summary>
        /// <param name="digit"></param>
        /// <returns></returns>
        public static bool IsValidHexDigit(char digit)
        {
            return (digit >= '0') && (digit <= '9');
        }

        /// <summary>
        /// Returns true when letter is a valid lower case hex digit (a-f) else false.
        /// </summary>
        /// <param name="letter"></param>
        /// <returns></returns>
        public static bool IsValidLowerCaseHexLetter(char letter)
        {
            return (letter >= 'a') && (letter <= 'f');
        }

        /// <summary>
        /// Returns true when letter is a valid upper case hex digit (A-F) else false.
        /// </summary>
        /// <param name="letter"></param>
        /// <returns></returns>
        public static bool IsValidUpperCaseHexLetter(char letter)
        {
            return (letter >= 'A') && (letter <= 'F');
        }

        /// <summary>
        /// Returns true when hexChar is a valid hex char else false.
        /// </summary>
        /// <param name="hexChar"></param>
        /// <returns></returns>
        public static bool IsValidHexChar(char hexChar)
        {
            return
                IsValidHexDigit(hexChar) ||
                IsValidLowerCaseHexLetter(hexChar) ||
                IsValidUpperCaseHexLetter(hexChar);
        }

        /// <summary>
        /// Returns true when hexString is a valid hex string else false.
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        public static bool IsValidHexString(string hexString)
        {
            if (hexString == null) return false;
            if (hexString.Length == 0) return false;

            // Leading spaces are skipped, then one optional 0x or 0X prefix. Trailing or inner
            // spaces are not skipped and make the string invalid.
            int startIndex = 0;
            while (startIndex < hexString.Length)
            {
                if (hexString[startIndex] != ' ') break;
                startIndex++;
            }

            if (startIndex >= hexString.Length) return false;

            if (hexString.Length - startIndex >= 2)
            {
                char first = hexString[startIndex];
                char second = hexString[startIndex + 1];

                if (first == '0')
                    if ((second == 'x') || (second == 'X'))
                        startIndex += 2;
            }

            // A string that is only spaces, or only "0x", counts as invalid. An odd digit count is
            // accepted.
            if (startIndex >= hexString.Length) return false;

            while (startIndex < hexString.Length)
            {
                char digit = hexString[startIndex++];
                if (!IsValidHexChar(digit)) return false;
            }

            return true;
        }

        /// <summary>
        /// Returns digit as byte.
        /// </summary>
        /// <exception cref="FormatException">When <paramref name="hexDigit"/> is no valid hex digit.</exception>
        /// <param name="hexDigit"></param>
        /// <returns></returns>
        public static byte ToByte(char hexDigit)
        {
            if (IsValidHexDigit(hexDigit))
            {
                return (byte)(hexDigit - '0');
            }

            if (IsValidLowerCaseHexLetter(hexDigit))
            {
                return (byte)(hexDigit - 'a' + 10);
            }

            if (IsValidUpperCaseHexLetter(hexDigit))
            {
                return (byte)(hexDigit - 'A' + 10);
            }

            throw new FormatException("Is not a valid hex digit.");
        }

        /// <summary>
        /// Returns left and right digits as byte.
        /// </summary>
        /// <exception cref="FormatException">When <paramref name="leftHexDigit"/> or <paramref name="rightHexDigit"/> is no valid hex digit.</exception>
        /// <param name="leftHexDigit"></param>
        /// <param name="rightHexDigit"></param>
        /// <returns></returns>
        public static byte ToByte(char leftHexDigit, char rightHexDigit)
        {
            // The left digit becomes the high nibble, so 'a' and 'F' give 0xAF = 175.
            return (byte)((ToByte(leftHexDigit) << 4) | ToByte(rightHexDigit));
        }

        /// <summary>
        /// Returns the specified hex string as byte array.
        /// </summary>
        /// <exception cref="ArgumentNullException">When <paramref name="hexString"/> is null.</exception>
        /// <exception cref="FormatException">When <paramref name="hexString"/> is no valid hex string.</exception>
        /// <param name="hexString"></param>
        /// <returns></returns>
        public static byte[] ToBytes(string hexString)
        {
            if (hexString == null) throw new ArgumentNullException("hexString");
            if (hexString.Length == 0) return new byte[] { };

            try
            {
                int startIndex = 0;
                while (startIndex < hexString.Length)
                {
                    if (hexString[startIndex] != ' ') break;
                    startIndex++;
                }

                // Unlike IsValidHexString, input that is only spaces or only "0x" returns an empty
                // array here instead of failing.
                if (startIndex >= hexString.Length) return new byte[] { };

                if (hexString.Length - startIndex >= 2)
                {
                    char first = hexString[startIndex];
                    char second = hexString[startIndex + 1];

                    if (first == '0')
                        if ((second == 'x') || (second == 'X'))
                            startIndex += 2;
                }

                if (startIndex >= hexString.Length) return new byte[] { };

                // An odd count is padded by reading the first digit alone as the high byte, so
                // "abc" gives { 0x0A, 0xBC } and "0x1" gives { 0x01 }.
                bool oneDigitLeft = (((hexString.Length - startIndex) & 1) == 1);

                int byteArrLength = (hexString.Length - startIndex) >> 1;
                if (oneDigitLeft) byteArrLength++;

                byte[] bytes = new byte[byteArrLength];

                int index = 0;

                if (oneDigitLeft)
                    bytes[index++] = ToByte(hexString[startIndex++]);

                // Each call reads two characters and advances startIndex by two. The left argument
                // is evaluated first, so digit order is kept. The loop has an even number of
                // characters left because of the odd-digit step above.
                while (startIndex < hexString.Length)
                    bytes[index++] = ToByte(hexString[startIndex++], hexString[startIndex++]);

                return bytes;
            }
            catch (Exception ex)
            {
                throw new FormatException("Is not a valid hex string.", ex);
            }
        }

        /// <summary>
        /// Accepts 0 to 15 and returns lower-case digits only. ToString relies on this, so its
        /// output is always lower case.
        /// </summary>
        public static char ToHexChar(int value)
        {
            if ((value >= 0) && (value <= 9))
            {
                return (char)('0' + value);
            }

            if ((value > 9) && (value <= 15))
            {
                return (char)('a' + value - 10);
            }

            throw new ArgumentOutOfRangeException(
                "value",
                value,
                "valid range: 0 <= value <= 15");
        }

        /// <summary>
        /// Writes two characters per byte, high nibble first, with no prefix or separator: { 0x0A,
        /// 0xFF } gives "0aff". An empty array gives an empty string.
        /// </summary>
        public static string ToString(byte[] bytes)
        {
            if (bytes == null) throw new ArgumentNullException("bytes");

            char[] arr = new char[bytes.Length << 1];

            int index = 0;
            int byteIndex = 0;
            while (index < arr.Length)
            {
                byte currByte = bytes[byteIndex++];
                // currByte >> 4 and currByte & 15 are both in 0 to 15, so ToHexChar never throws
                // here.
                arr[index++] = ToHexChar(currByte >> 4);
                arr[index++] = ToHexChar(currByte & 15);
            }

            return new string(arr);
        }

        /// <summary>
        /// Returns a valid hex string.
        /// </summary>
        /// <exception cref="ArgumentNullException">When <paramref name="hexString"/> is null.</exception>
        /// <param name="hexString"></param>
        /// <returns></returns>
        public static string ValidateHexString(string hexString)
        {
            if (hexString == null) throw new ArgumentNullException("hexString");
            if (hexString.Length == 0) return hexString;

            int startIndex = 0;
            while (startIndex < hexString.Length)
            {
                if (hexString[startIndex] != ' ') break;
                startIndex++;
            }

            if (startIndex >= hexString.Length) return string.Empty;

            if (hexString.Length - startIndex >= 2)
            {
                char first = hexString[startIndex];
                char second = hexString[startIndex + 1];

                if (first == '0')
                    if ((second == 'x') || (second == 'X'))
                        startIndex += 2;
            }

            if (startIndex >= hexString.Length) return string.Empty;

            StringBuilder builder = new StringBuilder(hexString.Length - startIndex);
            while (startIndex < hexString.Length)
            {
                char currChar = hexString[startIndex++];
                if (IsValidHexChar(currChar))
                    builder.Append(currChar);
            }

            return builder.ToString();
        }
    }
}
