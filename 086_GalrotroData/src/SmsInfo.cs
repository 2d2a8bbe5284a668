/*
 * Holds five settable values, two segment counts, a size, a flag and an encoding code, with no
 * checks on them, and joins them into one labelled text line.
 */
namespace Galrotro.Data
{
    using System;
    using System.Runtime.InteropServices;

    [Serializable, ClassInterface(ClassInterfaceType.AutoDispatch)]
    public sealed class SmsInfo
    {
        public int ActualSize { get; set; }

        public bool Estimated { get; set; }

        public int NumSegments { get; set; }

        public int RemainSegment { get; set; }

        public int Encoding { get; set; }

        public override string ToString()
        {
            // Concatenation turns each int into digits and the bool into True or False; no
            // separator follows the last field.
            return "SmsInfo ActualSize=" + this.ActualSize + "; Estimated=" + this.Estimated + "; NumSegments=" + 
                this.NumSegments + "; RemainSegment=" + this.RemainSegment + "; Encoding=" + this.Encoding;
        }
    }
}
