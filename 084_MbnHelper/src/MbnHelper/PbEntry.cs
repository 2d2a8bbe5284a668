/*
 * Holds one phonebook entry, its slot index, number and name, and formats it for log lines.
 */
using System;
using System.Linq;
using System.Text;

namespace MbnHelper

{
    class PbEntry
    {
        internal PbEntry(uint index, string number, string name)
        {
            Index = index;
            PhoneNumber = number;
            Name = name;
        }
        internal uint Index { get; set; }
        internal string PhoneNumber { get; set; }
        internal string Name { get; set; }

        /// <summary>
        /// Builds the Index, Number and Name fields joined by semicolons; e.g. index 3, number
        /// "12345", name "Home" gives "Index=3;Number=12345;Name=Home", and a null number or name
        /// appends nothing.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Index=");
            sb.Append(Index.ToString());
            sb.Append(";Number=");
            sb.Append(PhoneNumber);
            sb.Append(";Name=");
            sb.Append(Name);
            return sb.ToString();
        }
    }
}
