/*
 * Tests whether a string is pure ASCII by checking that it survives an ASCII encode-and-decode
 * round trip unchanged.
 */
using System;
using System.Text;


namespace QUALALIA.ConnectionServices
{

    class SmsPbHelper
    {
        protected static bool is_ascii_string(string str)
        {
            Encoding Asc = Encoding.ASCII;
            return str.Equals(Asc.GetString(Asc.GetBytes(str)));
        }
    }
}
