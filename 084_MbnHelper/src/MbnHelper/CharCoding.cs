/*
 * Converts between .NET strings and GSM 7-bit default-alphabet bytes in the packed form of 3GPP TS
 * 23.038, and also holds two GUID string constants in MbimCids. To encode, Encode2GSM maps each
 * character to its septet through tableChar, adding the 0x1B escape before extension characters
 * and a trailing CR where needed; Gsm7BitPacking then packs every eight septets into seven bytes
 * using mask1 and mask2. Decoding runs the other way: Gsm7BitUnpacking spreads the bytes back into
 * septets, resolves escapes through the extension part of tableChar and drops one trailing CR. The
 * methods keep no state between calls.
 */
using System;
using System.Text;
using System.Diagnostics;

namespace MbnHelper
{
    internal class MbimCids
    {
        internal const string Ussd = "{E550A0C8-5E82-479E-82F7-10ABF4C3351F}";
        internal const string Phonebook = "{4BF38476-1E6A-41DB-B1D8-BED289C25BDB}";
    }

    internal class CharCoding
    {
        /// <summary>
        /// Indexed by the septet position k = c % 8, mask1[k] keeps bits k to 6 of a septet, the 7
        /// - k high bits that are shifted right by k into the bottom of the current output byte;
        /// for example, k = 2 gives 0x7C.
        /// </summary>
        private static byte[] mask1 = new byte[8] { 0x7F, 0x7E, 0x7C, 0x78, 0x70, 0x60, 0x40, 0x00 };
        /// <summary>
        /// mask2[k] keeps the low k bits of a septet, which are shifted left by 8 - k into the
        /// unused top of the previous output byte; k = 0 takes nothing because the septet starts a
        /// fresh byte.
        /// </summary>
        private static byte[] mask2 = new byte[8] { 0x00, 0x01, 0x03, 0x07, 0x0F, 0x1F, 0x3F, 0x7F };

        /// <summary>
        /// Flag values sit in bits 16 to 24, between the 16-bit character and the GSM code at bit
        /// 25, so they OR into a table entry without touching either. Because every entry carries
        /// Gsm, no entry is zero, not even the one for code 0 ('@'), which lets Encode2GSM use zero
        /// to mean not found.
        /// </summary>
        [FlagsAttribute]
        private enum CSet
        {
            _o_ = 0x000000,
            Asc = 0x010000,
            Def = 0x020000,
            Tur = 0x040000,
            Spa = 0x080000,
            Two = 0x01000000,
            Gsm = Def | Tur | Spa
        }

        // Layout of an entry: (gsm7 << 25) | type | unicode
        // gsm7: 7-bit GSM code of the character
        // type: character set flags; Two marks an extension character that follows the escape 0x1B
        // unicode: the character in the low 16 bits
        // The first 128 entries are the basic table indexed by GSM code, the rest the extension table.
        private static readonly int[] tableChar = new int[]{
        (0 << 25) | (int)CSet.Gsm | '@',
        (1 << 25) | (int)CSet.Gsm | '£',
        (2 << 25) | (int)CSet.Gsm | '$',
        (3 << 25) | (int)CSet.Gsm | '¥',
        (4 << 25) | (int)CSet.Gsm | 'è',
        (5 << 25) | (int)CSet.Gsm | 'é',
        (6 << 25) | (int)CSet.Gsm | 'ù',
        (7 << 25) | (int)CSet.Gsm | 'ì',
        (8 << 25) | (int)CSet.Gsm | 'ò',
        (9 << 25) | (int)CSet.Gsm | 'Ç',
        (10 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '\n',
        (11 << 25) | (int)CSet.Gsm | 'Ø',
        (12 << 25) | (int)CSet.Gsm | 'ø',
        (13 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '\r',
        (14 << 25) | (int)CSet.Gsm | 'Å',
        (15 << 25) | (int)CSet.Gsm | 'å',
        (16 << 25) | (int)CSet.Gsm | 'Δ',
        (17 << 25) | (int)CSet.Gsm | '_',
        (18 << 25) | (int)CSet.Gsm | 'Φ',
        (19 << 25) | (int)CSet.Gsm | 'Γ',
        (20 << 25) | (int)CSet.Gsm | 'Λ',
        (21 << 25) | (int)CSet.Gsm | 'Ω',
        (22 << 25) | (int)CSet.Gsm | 'Π',
        (23 << 25) | (int)CSet.Gsm | 'Ψ',
        (24 << 25) | (int)CSet.Gsm | 'Σ',
        (25 << 25) | (int)CSet.Gsm | 'Θ',
        (26 << 25) | (int)CSet.Gsm | 'Ξ',
        (27 << 25) | (int)CSet.Gsm | '\x001B',
        (28 << 25) | (int)CSet.Gsm | 'Æ',
        (29 << 25) | (int)CSet.Gsm | 'æ',
        (30 << 25) | (int)CSet.Gsm | 'ß',
        (31 << 25) | (int)CSet.Gsm | 'É',
        (32 << 25) | (int)CSet.Gsm | (int)CSet.Asc | ' ',
        (33 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '!',
        (34 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '"',
        (35 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '#',
        (36 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '¤',
        (37 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '%',
        (38 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '&',
        (39 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '\'',
        (40 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '(',
        (41 << 25) | (int)CSet.Gsm | (int)CSet.Asc | ')',
        (42 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '*',
        (43 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '+',
        (44 << 25) | (int)CSet.Gsm | (int)CSet.Asc | ',',
        (45 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '-',
        (46 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '.',
        (47 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '/',
        (48 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '0',
        (49 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '1',
        (50 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '2',
        (51 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '3',
        (52 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '4',
        (53 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '5',
        (54 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '6',
        (55 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '7',
        (56 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '8',
        (57 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '9',
        (58 << 25) | (int)CSet.Gsm | (int)CSet.Asc | ':',
        (59 << 25) | (int)CSet.Gsm | (int)CSet.Asc | ';',
        (60 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '<',
        (61 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '=',
        (62 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '>',
        (63 << 25) | (int)CSet.Gsm | (int)CSet.Asc | '?',
        (64 << 25) | (int)CSet.Gsm | '¡',
        (65 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'A',
        (66 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'B',
        (67 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'C',
        (68 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'D',
        (69 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'E',
        (70 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'F',
        (71 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'G',
        (72 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'H',
        (73 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'I',
        (74 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'J',
        (75 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'K',
        (76 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'L',
        (77 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'M',
        (78 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'N',
        (79 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'O',
        (80 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'P',
        (81 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'Q',
        (82 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'R',
        (83 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'S',
        (84 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'T',
        (85 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'U',
        (86 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'V',
        (87 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'W',
        (88 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'X',
        (89 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'Y',
        (90 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'Z',
        (91 << 25) | (int)CSet.Gsm | 'Ä',
        (92 << 25) | (int)CSet.Gsm | 'Ö',
        (93 << 25) | (int)CSet.Gsm | 'Ñ',
        (94 << 25) | (int)CSet.Gsm | 'Ü',
        (95 << 25) | (int)CSet.Gsm | '§',
        (96 << 25) | (int)CSet.Gsm | '¿',
        (97 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'a',
        (98 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'b',
        (99 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'c',
        (100 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'd',
        (101 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'e',
        (102 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'f',
        (103 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'g',
        (104 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'h',
        (105 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'i',
        (106 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'j',
        (107 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'k',
        (108 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'l',
        (109 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'm',
        (110 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'n',
        (111 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'o',
        (112 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'p',
        (113 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'q',
        (114 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'r',
        (115 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 's',
        (116 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 't',
        (117 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'u',
        (118 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'v',
        (119 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'w',
        (120 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'x',
        (121 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'y',
        (122 << 25) | (int)CSet.Gsm | (int)CSet.Asc | 'z',
        (123 << 25) | (int)CSet.Gsm | 'ä',
        (124 << 25) | (int)CSet.Gsm | 'ö',
        (125 << 25) | (int)CSet.Gsm | 'ñ',
        (126 << 25) | (int)CSet.Gsm | 'ü',
        (127 << 25) | (int)CSet.Gsm | 'à',
        (10 << 25) | (int)CSet.Two | (int)CSet.Gsm | '\f',
        (20 << 25) | (int)CSet.Two | (int)CSet.Gsm | '^',
        (40 << 25) | (int)CSet.Two | (int)CSet.Gsm | '{',
        (41 << 25) | (int)CSet.Two | (int)CSet.Gsm | '}',
        (47 << 25) | (int)CSet.Two | (int)CSet.Gsm | '\\',
        (60 << 25) | (int)CSet.Two | (int)CSet.Gsm | '[',
        (61 << 25) | (int)CSet.Two | (int)CSet.Gsm | '~',
        (62 << 25) | (int)CSet.Two | (int)CSet.Gsm | ']',
        (64 << 25) | (int)CSet.Two | (int)CSet.Gsm | '|',
        (101 << 25) | (int)CSet.Two | (int)CSet.Gsm | '€',
    };

        /// <summary>
        /// Returns ceil(n * 7 / 8) bytes for the n septets produced by Encode2GSM, filling each
        /// byte from its low bit upward. An unmappable character makes Encode2GSM return an empty
        /// string, so the result is then an empty array rather than a partial one. A null text
        /// throws ArgumentNullException there.
        /// </summary>
        internal static byte[] Gsm7BitPacking(string text)
        {
            string EncString = Encode2GSM(text);

            // GSM Text Packing, will ONLY work with GSM7 Unicode Set
            int bitCount = 8;
            byte pos = 0;
            // For example, 8 septets give (56 + 7) / 8 = 7 bytes and 3 septets give 28 / 8 = 3
            // bytes.
            byte[] ret = new byte[(EncString.Length * 7 + 7) / 8];
            for (int c = 0; c < EncString.Length; c++)
            {
                byte sixSeptet = (byte)EncString[c];

                // bitCount equals c % 8, the number of bits of the current byte already used. It
                // starts at 8 so that the first septet, like every eighth one after it, begins a
                // fresh byte at bit 0 without moving pos; septet 7 of the previous group already
                // moved pos on after filling the top seven bits of its byte.
                if (bitCount == 8) bitCount = 0;
                else
                {
                    // Worked case c = 1: bit 0 of the septet goes to bit 7 of the byte holding
                    // septet 0, then pos moves on and bits 1 to 6 land in bits 0 to 5 of the next
                    // byte.
                    ret[pos] |= (byte)((sixSeptet & mask2[c % 8]) << (8 - bitCount % 8));
                    pos++;
                }

                // After the last septet pos can equal ret.Length; for example, 8 septets leave pos
                // at 7 for a 7-byte array. The skipped write would only add zero bits (mask1[7] is
                // 0x00), so the guard just keeps the index in range.
                if (pos < ret.Length)
                    ret[pos] |= (byte)((sixSeptet & mask1[c % 8]) >> bitCount);

                bitCount++;
            }
            return ret;
        }

        /// <summary>
        /// Reverses Gsm7BitPacking in two passes: it first splits every seven bytes into eight
        /// septets in buffer, then maps the septets to characters, treating 0x1B as an escape so
        /// that the following septet is looked up in the extension part of tableChar.
        /// </summary>
        internal static string Gsm7BitUnpacking(byte[] src)
        {
            if (src == null)
            {
                throw new ArgumentNullException("src");
            }

            // This is floor(bits / 7) septets: 7 bytes give 8, and 3 bytes give 24 / 7 = 3, so
            // fewer than seven leftover bits are ignored. Because of the floor, every septet
            // extracted below reads only bytes inside src, and an empty src yields an empty
            // string.
            int count = src.Length * 8 / 7;

            byte[] buffer = new byte[count];
            int idxIn = 0;
            int idxOut = 0;
            for (; ; )
            {
                // Each step joins the bits left over in one byte with the low bits of the next;
                // for example, septet 1 is bit 7 of byte 0 plus bits 0 to 5 of byte 1 shifted left
                // by one. count-- tests before it decrements, so the loop stops right after the
                // last septet, possibly in the middle of a block.
                if (count-- == 0) break;
                buffer[idxOut++] = (byte)(src[idxIn] & 0x7F);

                if (count-- == 0) break;
                buffer[idxOut++] = (byte)(
                                        ((src[idxIn] & 0x80) >> 7) |
                                        ((src[idxIn + 1] & 0x3F) << 1));

                if (count-- == 0) break;
                buffer[idxOut++] = (byte)(
                                        ((src[idxIn + 1] & 0xC0) >> 6) |
                                        ((src[idxIn + 2] & 0x1F) << 2));

                if (count-- == 0) break;
                buffer[idxOut++] = (byte)(
                                        ((src[idxIn + 2] & 0xE0) >> 5) |
                                        ((src[idxIn + 3] & 0x0F) << 3));

                if (count-- == 0) break;
                buffer[idxOut++] = (byte)(
                                        ((src[idxIn + 3] & 0xF0) >> 4) |
                                        ((src[idxIn + 4] & 0x07) << 4));

                if (count-- == 0) break;
                buffer[idxOut++] = (byte)(
                                        ((src[idxIn + 4] & 0xF8) >> 3) |
                                        ((src[idxIn + 5] & 0x03) << 5));

                if (count-- == 0) break;
                buffer[idxOut++] = (byte)(
                                        ((src[idxIn + 5] & 0xFC) >> 2) |
                                        ((src[idxIn + 6] & 0x01) << 6));

                if (count-- == 0) break;
                buffer[idxOut++] = (byte)((src[idxIn + 6] & 0xFE) >> 1);

                // A full group of eight septets has consumed all seven bytes, so the next group
                // starts seven bytes on.
                idxIn += 7;
            }

            var sb = new StringBuilder(src.Length * 8 / 7);
            bool isSSChar = false;
            for (int idx = 0; idx < idxOut; idx++)
            {
                byte gsm8 = buffer[idx];
                if (isSSChar)
                {
                    // Septets with no extension-table entry come back as '?' from
                    // Gsm2SingleShiftChar.
                    sb.Append(Gsm2SingleShiftChar(gsm8));
                    isSSChar = false;
                    continue;
                }

                // 0x1B is "ESCAPE to extension table"
                if (0x1B == gsm8)
                {
                    // An escape in the very last septet sets this flag with nothing after it, so
                    // it produces no output.
                    isSSChar = true;
                    continue;
                }

                sb.Append(Gsm2Char(gsm8));
            }
            // Drops exactly one trailing CR, the padding Encode2GSM adds. For example, "Hi\r" is
            // encoded with a second CR, decodes as "Hi\r\r" and comes back as "Hi\r".
            if (sb.Length > 0 && sb[sb.Length - 1] == '\x0D')
            {
                sb.Length -= 1;
            }
            return sb.ToString();
        }

        /// <summary>
        /// transform the unicode string to GSM character encoding
        /// </summary>
        /// <param name="unicode"></param>
        /// <returns></returns>
        private static string Encode2GSM(string unicode)
        {
            if (unicode == null)
            {
                throw new ArgumentNullException("unicode");
            }

            var sb = new StringBuilder(unicode.Length);
            for (int idx = 0; idx < unicode.Length; idx++)
            {
                //fast search for ascii thru gsm
                int gsm7 = 0;
                char c = unicode[idx];
                // Fast path for c below 0x7F. The basic table is indexed by GSM code, so a direct
                // hit works only where the entry's character equals c and carries Asc, as 'A' does
                // at 65. '$' (36) misses because tableChar[36] holds '¤', and the linear search
                // below finds it at code 2. The c >= 0 test always holds for a char.
                if (c >= 0 && c < 0x7F &&
                    c == (tableChar[c] & 0xFFFF) &&
                    0 != (tableChar[c] & 0x10000))
                {
                    gsm7 = tableChar[c];
                }
                else
                {
                    // The scan covers the basic table before the extension table and takes the
                    // first match, so a character is escaped only when it exists solely in the
                    // extension table; for example, '€' becomes 0x1B followed by 101.
                    for (int i = 0; i < tableChar.Length; i++)
                    {
                        if (c == (tableChar[i] & 0xFFFF))
                        {
                            gsm7 = tableChar[i];
                            break;
                        }
                    }
                }
                // Any unmapped character abandons the whole string: it is logged by code point and
                // an empty string is returned instead of the characters converted so far.
                if (gsm7 == 0)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, "Encode2GSM: 0x" + ((uint)c).ToString("X"));
                    return String.Empty;
                }
                if (0 != (gsm7 & (int)CSet.Two))
                {
                    // this is two-column character, need the escape char (0x1B)
                    sb.Append('\x1B');
                }
                // Codes of 64 and above set bit 31 and make the entry negative, and >> on an int
                // copies the sign bit. For example, 101 << 25 shifts back to -27, and & 0x7F
                // restores 101.
                sb.Append((char)((gsm7 >> 25) & 0x7F));
            }
            // A text ending in CR gets a second CR, so the one CR stripped by Gsm7BitUnpacking
            // leaves the original. Otherwise, a length of 7 mod 8 gets a CR: 7 septets pack into 7
            // bytes with 7 spare bits at the end, which would unpack as an extra septet 0 ('@').
            // The CR fills those bits instead and is stripped on decoding.
            if (sb.Length > 0 && sb[sb.Length - 1] == '\r')
            {
                sb.Append('\x0D');
            }
            else if (sb.Length % 8 == 7)
            {
                sb.Append('\x0D');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Only the basic table is consulted: the low 7 bits index one of the first 128 entries
        /// directly, and the low 16 bits of that entry hold the character.
        /// </summary>
        private static char Gsm2Char(byte gsm)
        {
            return (char)(tableChar[(gsm & 0x7F)] & 0xFFFF);
        }

        private static char Gsm2SingleShiftChar(byte gsm)
        {
            // Scans the extension entries from index 0x80, comparing each entry's GSM code with
            // the septet; the code is masked with 0x7F, as in Encode2GSM, because of sign
            // extension.
            for (int i = 0x80; i < tableChar.Length; i++)
            {
                // the GSM code of an extension character is kept in the top seven bits
                int ssChar = tableChar[i];
                if ((gsm & 0x7F) == ((ssChar >> 25) & 0x7F))
                {
                    return (char)(ssChar & 0xFFFF);
                }
            }
            // A septet after an escape that has no extension entry decodes as '?'.
            return '?';
        }
    }

}
