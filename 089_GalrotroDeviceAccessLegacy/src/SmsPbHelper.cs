/*
 * Tests whether a string survives an ASCII round trip. Encoding.ASCII replaces other characters
 * with '?', so "é" returns false. A null argument throws.
 */
using System;
using System.Text;

namespace Galrotro.DeviceAccess.Legacy
{
   internal class SmsPbHelper
   {
      protected static bool IsAsciiString(string str)
      {
         Encoding asciiEncoding = Encoding.ASCII;
         bool isAsciiEncoding = str.Equals(asciiEncoding.GetString(asciiEncoding.GetBytes(str)));

         return isAsciiEncoding;
      }
   }
}
