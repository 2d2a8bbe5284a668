/*
 * Static helpers used across the data layer: SQL-style quoting, XML reads, date and duration
 * formatting, placeholder substitution, resource and message display, and SMS character-set
 * analysis. CheckGSM, Encode2GSM, Gsm2Char and DecodeGSM2Char all read tableChar, whose entries
 * pack a Unicode character in the low word, flag bits matching CSet, and a 7-bit GSM code from bit
 * 25 up. Init must run before ReadResource, ReadImageFromResource or ShowMessage's default caption
 * can work, because they read the static fields it sets. RemotingInterface must be assigned before
 * ShowMessage, the network checks or ReplaceSpecialVars' WWAN path, since they call it without a
 * null check.
 */
namespace Galrotro.Data
{
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Resources;
using System.ServiceProcess;
using System.Xml;
using Galrotro.LogEngine;
using Galrotro.Base.Contracts;
using System.Windows.Forms;
using System.Threading;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

    public static class Utilities
    {
        internal static Logger Logger { get { return logger; } }
        /// <summary>
        /// Settable by any caller and never checked for null; every remote call in this class goes
        /// through whatever instance was last assigned.
        /// </summary>
        public static IConnectionServices RemotingInterface { get; set; }
        /// <summary>
        /// Exposes the 1024 constant, although ByteConversion uses its own literal.
        /// </summary>
        public static int ByteConvertionFactor { get { return byteConversionFactor; } }
        public static ResourceManager LocalizedResource { get { return localizedResource; } }
        public static ResourceManager ImageResource { get { return imageResource; } }
        public static string MessageBoxCaption { get { return messageBoxCaption; } }

        /// <summary>
        /// Nothing is validated; until this runs the two resource managers are null, so
        /// ReadResource returns its input unchanged and ReadImageFromResource returns null.
        /// </summary>
        internal static void Init(ResourceManager localizedResource, ResourceManager imageResource, string messageBoxCaption)
        {
            Utilities.localizedResource = localizedResource;
            Utilities.imageResource = imageResource;
            Utilities.messageBoxCaption = messageBoxCaption;
        }

        /// <summary>
        /// Starts explorer.exe with a shell namespace argument and returns without keeping the
        /// process object, so there is no wait or exit check.
        /// </summary>
        public static void ShowWLAN()
        {
            const string shellTarget = "explorer.exe";
            const string shellParameter = "::{7007ACC7-3202-11D1-AAD2-00805FC1270E}";
            QualaliaProcess p = new QualaliaProcess(shellTarget, shellParameter);
            p.Start();
        }

        /// <summary>
        /// The temp file name is chosen on the first call only and reused afterwards, so every line
        /// written through WR in this process goes to the same file.
        /// </summary>
        public static void WR(string s)
        {
            if (string.IsNullOrEmpty(filenameWRITE))
                filenameWRITE = FileSystemData.TempFilename("TXT");
            WRITE(filenameWRITE, s);
        }
        /// <summary>
        /// Creates the file if missing, otherwise appends one line; any exception is swallowed, so
        /// a failed write silently loses that line.
        /// </summary>
        static void WRITE(string fn, string s)
        {
            try
            {
                FileInfo fInfo = new FileInfo(fn);
                StreamWriter myWriter;
                if (!fInfo.Exists)
                    myWriter = fInfo.CreateText();
                else
                    myWriter = fInfo.AppendText();
                myWriter.WriteLine(s);
                myWriter.Flush();
                myWriter.Close();
                myWriter.Dispose();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Rounds to the nearest whole kilobyte by adding half of 1024 before the integer division:
        /// 1535 gives 2047/1024 = 1 and 1536 gives 2048/1024 = 2.
        /// </summary>
        public static long ByteConversion(long v)
        {
            return ((v + 512) / 1024);
        }

        /// <summary>
        /// Returns the inner text of the first node matching the XPath query, or null when nothing
        /// matches; a missing file, bad XML or an invalid query is logged with the query and also
        /// yields null.
        /// </summary>
        public static string ReadXmlElement(string fileName, string query)
        {
            if (fileName == null) throw new System.ArgumentNullException("fileName");
            if (query == null) throw new System.ArgumentNullException("query");
            try
            {
                XmlDocument n = new XmlDocument();
                n.Load(fileName);
                XmlNode node = n.SelectSingleNode(query);
                if (node != null) 
                    return node.InnerText;
                else
                    return null;
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e, "ReadXmlElement: " + query);
                return null;
            }
        }

        /// <summary>
        /// Wraps the text in single quotes without escaping; QA below is the variant that doubles
        /// embedded quotes.
        /// </summary>
        public static string Q(string s)
        {
            return '\'' + s + '\'';
        }

        /// <summary>
        /// Doubles each embedded single quote before wrapping, so O'Neil becomes 'O''Neil'; a null
        /// argument throws from Replace.
        /// </summary>
        public static string QA(string s)
        {
            return '\'' + s.Replace("'", "''") + '\'';
        }

        /// <summary>
        /// Guid.ToString() uses the hyphenated form without braces, so they are added here.
        /// </summary>
        public static string MKguid(Guid g)
        {
            return '{' + g.ToString() + '}';
        }

        /// <summary>
        /// Converts to UTC first (despite the variable name) and emits fourteen digits, a
        /// four-digit year then two-digit month, day, hour, minute and second, inside single
        /// quotes; an Unspecified input is treated as local time by ToUniversalTime.
        /// </summary>
        public static string MKdateTime(DateTime dt)
        {
            DateTime local = dt.ToUniversalTime();
            string s = '\'' + local.Year.ToString("D4") + local.Month.ToString("D2") + local.Day.ToString("D2")
                + local.Hour.ToString("D2") + local.Minute.ToString("D2") + local.Second.ToString("D2") + '\'';
            return s;
        }

        /// <summary>
        /// Formats the parsed local time with the current culture's default DateTime format.
        /// </summary>
        public static string GetLocalizedDateTimeString(string s)
        {
            return GetLocalizedDateTime(s).ToString();
        }
        /// <summary>
        /// Expects the bare fourteen-digit UTC form without the quotes MKdateTime adds; characters
        /// past position 14 are ignored. A null, short or non-numeric string, or a field out of
        /// range, is logged and replaced by the current time, so callers never see an exception.
        /// </summary>
        public static DateTime GetLocalizedDateTime(string s)
        {
            DateTime utc;
            int year, month, day, hour, minute, second;
            string sub;
            try
            {
                sub = s.Substring(0, 4);
                year = int.Parse(sub);
                sub = s.Substring(4, 2);
                month = int.Parse(sub);
                sub = s.Substring(6, 2);
                day = int.Parse(sub);
                sub = s.Substring(8, 2);
                hour = int.Parse(sub);
                sub = s.Substring(10, 2);
                minute = int.Parse(sub);
                sub = s.Substring(12, 2);
                second = int.Parse(sub);
                utc = new DateTime(year, month, day, hour, minute, second, DateTimeKind.Utc);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e, "GetLocalizedDateTime");
                utc = DateTime.UtcNow;
            }
            // The parsed value is built with Kind Utc, so ToLocalTime really shifts it into the
            // machine's time zone.
            DateTime local = utc.ToLocalTime();
            return local;
        }

        /// <summary>
        /// Divides the difference by 100 rounding to nearest: a difference of 149 gives 199/100 =
        /// 1, and 150 gives 250/100 = 2. A negative difference is logged and reported as 0.
        /// </summary>
        public static long Duration100Millisecond(long startTime, long endTime)
        {
            long l = endTime - startTime;
            if (l < 0)
            {
                logger.Log(TraceLevel.Error, "Duration100Millisecond start=" + startTime + ", end=" + endTime);
                return 0;
            }
            return ((l + 50) / 100);
        }

        /// <summary>
        /// Splits seconds into hours, minutes and seconds: 3725 gives h = 1, remainder 125, min =
        /// 2, s = 5, so "01:02:05". Hours are not wrapped at 24 and D2 only pads, so 100 hours
        /// prints as "100".
        /// </summary>
        public static string ConnectionTime(long totalSeconds)
        {
            if (totalSeconds == 0) return "00:00:00";
            long min = 0;
            long h = totalSeconds / 60 / 60;
            long s = totalSeconds - h * 60 * 60;
            if (s > 0)
                min = s / 60;
            s -= min * 60;
            return h.ToString("D2") + ':' + min.ToString("D2") + ':' + s.ToString("D2");
        }

        /// <summary>
        /// Truncates rather than rounds, so 119 seconds gives 1; zero or negative input gives 0.
        /// </summary>
        public static long ConnectionTimeInMinutes(long seconds)
        {
            if (seconds <= 0)
                return 0;
            return (seconds / 60);
        }

        /// <summary>
        /// Treats the tick difference as milliseconds, as DurationInMilliseconds does, and
        /// truncates to whole seconds.
        /// </summary>
        public static long DurationInSeconds(long startTicks)
        {
            return ((TickProvider.GetTickCount() - startTicks) / 1000);
        }

        public static long DurationInMilliseconds(long startTicks)
        {
            return (TickProvider.GetTickCount() - startTicks);
        }

        /// <summary>
        /// Adds the seconds in UTC and converts back, so the result always has Kind Local and a
        /// span across a daylight-saving change counts elapsed seconds rather than wall-clock ones.
        /// </summary>
        public static DateTime AddSeconds(DateTime dateTime, int seconds)
        {
            DateTime dt = dateTime.ToUniversalTime();
            dt = dt.AddSeconds(seconds);
            dt = dt.ToLocalTime();
            return dt;
        }

        /// <summary>
        /// Both static fields are initialized once, on the type's first use; if either call throws,
        /// the whole class becomes unusable with a TypeInitializationException.
        /// </summary>
        static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Data);
        /// <summary>
        /// Supplies the PLMN, country and phone prefix values that ReplaceSpecialVars substitutes;
        /// read once at type initialization.
        /// </summary>
        static IOpcoData od = EnvironmentData.GetInstance().Opco;

        // 1024 Bytes = 1 KiloByte (Kb)
        const int byteConversionFactor = 1024;

        // Variables
        public const string VAR_IMSI = "%IMSI%";
        /// <summary>
        /// These placeholders are replaced by ReplaceSpecialVars using plain string replacement,
        /// which is case-sensitive.
        /// </summary>
        public const string VAR_IPADDRESS = "%IPADDRESS%";
        /// <summary>
        /// Replacement order against VAR_MSISDN_WWAN does not matter, because "%MSISDN%" is not a
        /// substring of "%MSISDN_WWAN%".
        /// </summary>
        public const string VAR_MSISDN = "%MSISDN%";
        public const string VAR_ICCID = "%ICCID%";
        public const string VAR_MSISDN_WWAN = "%MSISDN_WWAN%";
        // optionally the defined PLMN which is set for the defined country
        public const string VAR_PLMN = "%PLMN%";
        public const string VAR_COUNTRY = "%COUNTRY%";
        public const string VAR_LANGUAGE = "%LANGUAGE%";
        // %SUBSTRING(0,10)%, starts with 0, length 10, %SUBSTRING(10)% -> from 10 to end
        public const string VAR_SUBSTRING = "%SUBSTRING(";

        /// <summary>
        /// The three fields below are set only by Init.
        /// </summary>
        static ResourceManager localizedResource;
        static ResourceManager imageResource;
        static string messageBoxCaption;

        /// <summary>
        /// Empty until the first WR call picks a temp file name.
        /// </summary>
        static string filenameWRITE = string.Empty;

        /// <summary>
        /// Backtick and diaeresis become spaces; a character in the range 0x300 to 0x3FF is looked
        /// up by the high word of each greekCharTable entry and replaced by that entry's low word,
        /// first match winning. Any other character is left as is and the method returns false.
        /// </summary>
        static bool GreekSubst(ref char chr)
        {
            if ((chr == '`') || (chr == '\u00a8'))
            {
                chr = ' ';
                return true;
            }
            if ((chr >= '\u0300') && (chr < 0x400))
            {
                for (int j = 0; j < greekCharTable.Length; j++)
                {
                    if (chr == (ushort)(greekCharTable[j] >> 16))
                    {
                        chr = (char)(greekCharTable[j] & 0xffff);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Decides the cheapest encoding for a message and fills smsData with the encoded text,
        /// length, part size, part count and free space in the last part. Each character is looked
        /// up in tableChar; the first unmapped one forces Unicode. Otherwise the GSM, Turkish and
        /// Spanish flags shared by every character choose the alphabet, tried in that order.
        /// </summary>
        public static void CheckGSM(string unicode, SmsCharSubstitution subst, bool sixteenBitReferenceNumber, out SmsData smsData)
        {
            if (unicode == null) { throw new ArgumentNullException("unicode"); }

            // char codes
            int Turkish_bit = 262144;
            // Each flag starts set and is ANDed with every character's matching bit below, so it
            // survives only if all characters carry it.
            int Spanish_bit = 524288;
            int GSM_bit = 131072;

            smsData = new SmsData();

            StringBuilder sb_unicode = new StringBuilder(unicode.Length);
            // Greek substitution replaces character for character, so the message length is
            // unchanged and the counts below stay valid if the original is restored later;
            // sb_unicode is then cleared for reuse as the GSM output buffer.
            if (subst == SmsCharSubstitution.Greek)
            {
                for (int j = 0; j < unicode.Length; j++)
                {
                    char c = unicode[j];
                    if (GreekSubst(ref c)) { smsData.Substituted = true; }
                    sb_unicode.Append(c);
                }
                smsData.SmsMessage = sb_unicode.ToString();
                sb_unicode.Length = 0;
            }
            else
                smsData.SmsMessage = unicode;

            // now we check the SMS message
            char oldchr = '\0';
            for (int i = 0; i < smsData.SmsMessage.Length; i++)
            {
                int gsm = 0;
                // Check 1st. GSM chars
                char chr = smsData.SmsMessage[i];
                // Fast path: for characters below 127 the table is indexed by the character code
                // itself, accepted only when that entry holds the same character and has the ASCII
                // flag; otherwise the whole table is scanned for the first entry whose low word
                // matches.
                if ((chr >= 0) && (chr < 127) && (chr == ((char)tableChar[(int)chr] & 0xffff)) && ((tableChar[(int)chr] & 0x10000) != 0))
                    gsm = tableChar[(int)chr];
                else
                {
                    //  Check 2nd. Other chars
                    for (int j = 0; j < tableChar.Length; j++)
                        if (chr == (tableChar[j] & 0xffff))
                        {
                            gsm = tableChar[j];
                            break;
                        }
                }
                // An unmapped character ends the scan at once; MsgLength is recomputed below from
                // the whole message for the Unicode case.
                if (gsm == 0)
                {
                    smsData.UseUnicode = true;
                    break;
                }
                GSM_bit &= (gsm & 0x20000);
                Turkish_bit &= (gsm & 0x40000);
                Spanish_bit &= (gsm & 0x80000);

                // UnGsm(ExtGsm) char needs 2 Bytes per char
                if ((gsm & 0x01000000) != 0)
                {
                    // Entries flagged 0x01000000 need an escape code first, so they count as two
                    // septets and emit 0x1B before the code.
                    smsData.MsgLength += 1;
                    sb_unicode.Append('\x1b');
                }
                smsData.MsgLength += 1;
                // The GSM code sits in bits 25 to 31 of the table entry.
                sb_unicode.Append((char)((gsm >> 25) & 0x7f));

                // A CR followed by LF counts as a single character: the length added for the LF is
                // taken back and both emitted codes are replaced by one '\r'.
                if ((chr == '\n') && (oldchr == '\r')) { smsData.MsgLength -= 1; sb_unicode.Length -= 2; sb_unicode.Append('\r'); }
                oldchr = chr;
            }
            int headerLength;
            // Header size in bytes, one larger when a 16-bit reference number is used.
            if (sixteenBitReferenceNumber) headerLength = 6; else headerLength = 5;
            int mod = 0;

            // Now we calculate the parts
            if (smsData.UseUnicode)
            {
                // Unicode counts UTF-16 characters at 70 per single part; each part of a split
                // message loses half the header plus its length byte, rounded up: (1 + 5 + 1) / 2
                // = 3 gives 67, and with a 6-byte header 4 gives 66.
                smsData.MsgLength = smsData.SmsMessage.Length;
                smsData.PartLength = 70;
                mod = (1 + headerLength + 2 - 1) / 2;
            }
            else if (GSM_bit != 0)
            {
                smsData.UseGSM = true;
                smsData.PartLength = 160;
                // The header is counted in septets, rounded up. With a 5 header bytes this is
                // (6*8+6)/7 = 7, giving 153 per part. With 6 it is 8, giving 152.
                mod = ((1 + headerLength) * 8 + 6) / 7;
            }
            else if (Turkish_bit != 0)
            {
                // Turkish allows 155 per single part; when split, (136 - 5) * 8 / 7 = 149
                // characters remain, so mod is 6, and with a 6-byte header 148 remain.
                smsData.UseTurkish = true;
                smsData.PartLength = 155;
                int CharactersAvailable = (136 - headerLength) * 8 / 7;
                mod = smsData.PartLength - CharactersAvailable;
            }
            else if (Spanish_bit != 0)
            {
                // Spanish uses the same sizes as Turkish.
                smsData.UseSpanish = true;
                smsData.PartLength = 155;
                int CharactersAvailable = (136 - headerLength) * 8 / 7;
                mod = smsData.PartLength - CharactersAvailable;
            }

            // more than one SMS then we need one more place for UDH
            if (smsData.MsgLength > smsData.PartLength)
                smsData.PartLength -= mod;

            // For 200 GSM septets the part size drops to 153, parts = 1 + 200/153 = 2 and free =
            // 153 - 47 = 106. For exactly 306, free would equal the part size, so the check below
            // gives 2 parts with 0 free; an empty message keeps 1 part with the whole part free.
            smsData.MsgParts = 1 + smsData.MsgLength / smsData.PartLength;
            smsData.FreeSmsChar = smsData.PartLength - (smsData.MsgLength % smsData.PartLength);
            if ((smsData.FreeSmsChar == smsData.PartLength) && (smsData.MsgLength != 0))
            {
                smsData.MsgParts--;
                smsData.FreeSmsChar = 0;
            }

            // When Unicode is needed anyway, substitution gains nothing, so the original text is
            // restored and no GSM text is returned.
            if (smsData.UseUnicode && smsData.Substituted)
            {
                // clear all info and do not use substitution at all
                smsData.SmsMessage = unicode;
                smsData.Substituted = false;
                smsData.GsmMessage = null;
                return;
            }

            smsData.GsmMessage = sb_unicode.ToString();
        }

        /// <summary>
        /// Returns the original characters rather than GSM codes, replacing each one with no
        /// tableChar entry by '?'; it uses the same lookup as CheckGSM and adds no escape codes.
        /// </summary>
        public static string Encode2GSM(string s)
        {
            if (s == null) { throw new ArgumentNullException("s"); }
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                int gsm; char chr = s[i];
                if ((chr >= 0) && (chr < 127) && (chr == ((char)tableChar[(int)chr] & 0xffff)) && ((tableChar[(int)chr] & 0x10000) != 0))
                    gsm = tableChar[(int)chr];
                else
                {
                    gsm = 0;
                    for (int j = 0; j < tableChar.Length; j++)
                        if (chr == (tableChar[j] & 0xffff))
                        {
                            gsm = tableChar[j];
                            break;
                        }
                }
                if (gsm == 0) { chr = '?'; }
                sb.Append(chr);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Masks the byte to seven bits, so the index stays within the first 128 table entries, and
        /// returns that entry's Unicode character.
        /// </summary>
        public static char Gsm2Char(byte gsm)
        {
            int ch = tableChar[gsm & 0x7f];
            return (char)(ch & 0x0ffff);
        }

        /// <summary>
        /// Unpacks 7-bit septets packed into bytes, eight per seven-byte block, each septet taking
        /// the high bits of one byte and the low bits of the next. The character count is bytes * 8
        /// / 7, so 7 bytes yield 8 characters and 3 bytes yield 3; len is decremented before every
        /// character and the loop stops when it reaches zero, so an empty array gives an empty
        /// string.
        /// </summary>
        public static string DecodeGSM2Char(byte[] src)
        {
            if (src == null) { throw new ArgumentNullException("src"); }
            StringBuilder sb = new StringBuilder(src.Length * 8 / 7);
            int len = src.Length * 8 / 7;
            int i = 0;
            while (true)
            {
                if (len-- == 0) { break; } // end of loop
                sb.Append(Gsm2Char((byte)(src[i] & 0x7f)));
                if (len-- == 0) { break; } // end of loop
                sb.Append(Gsm2Char((byte)(((src[i] & 0x80) >> 7) | ((src[i + 1] & 0x3f) << 1))));
                if (len-- == 0) { break; } // end of loop
                sb.Append(Gsm2Char((byte)(((src[i + 1] & 0xc0) >> 6) | ((src[i + 2] & 0x1f) << 2))));
                if (len-- == 0) { break; } // end of loop
                sb.Append(Gsm2Char((byte)(((src[i + 2] & 0xe0) >> 5) | ((src[i + 3] & 0x0f) << 3))));
                if (len-- == 0) { break; } // end of loop
                sb.Append(Gsm2Char((byte)(((src[i + 3] & 0xf0) >> 4) | ((src[i + 4] & 0x07) << 4))));
                if (len-- == 0) { break; } // end of loop
                sb.Append(Gsm2Char((byte)(((src[i + 4] & 0xf8) >> 3) | ((src[i + 5] & 0x03) << 5))));
                if (len-- == 0) { break; } // end of loop
                sb.Append(Gsm2Char((byte)(((src[i + 5] & 0xfc) >> 2) | ((src[i + 6] & 0x01) << 6))));
                if (len-- == 0) { break; } // end of loop
                sb.Append(Gsm2Char((byte)(((src[i + 6] & 0xfe) >> 1))));
                // goto next 7 byte block
                i += 7;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Null or empty input yields an empty string; with no profile the text is returned without
        /// any replacement. SIM placeholders become empty when there is no current SIM, and
        /// %SUBSTRING% is not handled here but by SubString.
        /// </summary>
        public static string ReplaceSpecialVars(string s, MobileConnectProfile mcp)
        {
            if (string.IsNullOrEmpty(s)) { return string.Empty; }

            if (mcp != null)
            {
                s = s.Replace(VAR_PLMN, od.VF_PLMN);
                s = s.Replace(VAR_COUNTRY, od.VF_COUNTRY);
                s = s.Replace(VAR_LANGUAGE, EnvironmentData.GetInstance().Languages.LocalizedCulture.Name);

                // The IP address is read only when the placeholder is present, avoiding an
                // operating-system query otherwise.
                if (s.Contains(VAR_IPADDRESS))
                {
                    IOperatingSystemData os = EnvironmentData.GetInstance().OperatingSystem;
                    IpData ip = os.ReadIpData(mcp.VPN.UseMsVPN, mcp.VPN.MsVpnName);
                    s = s.Replace(VAR_IPADDRESS, ip.IPv4Address);
                }

                string imsi = string.Empty;
                string wwan = string.Empty;
                string own = string.Empty;
                string iccid = string.Empty;
                string phonePrefix = od.VF_PHONE_PREFIX;
                string trunkPrefix = od.VF_TRUNK_PREFIX;
                bool national = od.VF_DisplayLocalNumber;

                SimCard sc = mcp.Sims.Current;
                if (sc != null)
                {
                    imsi = sc.IMSI;
                    iccid = sc.IccId;
                    own = sc.OwnNumber;
                    //  replace international number with national (national=ON) OR
                    //  replace national number with international (national=OFF)
                    if (national && own.StartsWith(phonePrefix))
                    {
                        own = Tools.GetNationalPhoneNumber(own, phonePrefix, trunkPrefix);
                    }
                    else if (!national)
                    {
                        own = Tools.GetInternationalPhoneNumber(own, phonePrefix, trunkPrefix);
                    }
                    // The WWAN number is filled only for a GPRS-only or CD-only service that is
                    // currently connected with a known own number; otherwise the placeholder
                    // becomes empty.
                    if (s.Contains(VAR_MSISDN_WWAN))
                    {
                        if (!string.IsNullOrEmpty(own))
                        {
                            States st = RemotingInterface.ReadStates();
                            ConnectionData data = RemotingInterface.ReadCurrentConnectionData();
                            if ((st.ServiceType == ServiceType.GPRSonly) || (st.ServiceType == ServiceType.CDonly))
                            {
                                if (data.ConnectionState == State.Connected) { wwan = own; }
                            }
                        }
                    }
                }

                s = s.Replace(VAR_IMSI, imsi);
                s = s.Replace(VAR_ICCID, iccid);
                s = s.Replace(VAR_MSISDN, own);
                s = s.Replace(VAR_MSISDN_WWAN, wwan);
            }
            return s;
        }

        /// <summary>
        /// Replaces the first %SUBSTRING(...)% token with a slice of message. For
        /// "ID=%SUBSTRING(2,3)%" and "abcdef", the token is 16 characters long, its comma is at 12,
        /// start = "2" and length = "3", giving "ID=cde"; Replace also replaces later identical
        /// tokens, but other tokens stay. On any failure the text is logged and returned unchanged.
        /// </summary>
        public static string SubString(string replaceIn, string message)
        {
            // %SUBSTRING(174,5)% OR %SUBSTRING(174)%
            try
            {
                int firstIndex = replaceIn.IndexOf(VAR_SUBSTRING);
                if (firstIndex < 0)
                {
                    return replaceIn;
                }
                int varSubStringLength = VAR_SUBSTRING.Length;
                int secondIndex = replaceIn.IndexOf(")%", (firstIndex + varSubStringLength));
                if (secondIndex < 0)
                {
                    return replaceIn;
                }
                string startS = string.Empty;
                int start = 0;
                string sLengthS = string.Empty;
                int sLength = 0;

                string tobereplaced = replaceIn.Substring(firstIndex, (secondIndex - firstIndex + 2));
                int indexComma = tobereplaced.IndexOf(',');
                string substring = string.Empty;
                if (indexComma < 0)
                {
                    // only start
                    startS = tobereplaced.Substring(varSubStringLength, (tobereplaced.Length - varSubStringLength - 2));
                    start = int.Parse(startS);
                    substring = message.Substring(start);
                }
                else
                {
                    // start and length
                    startS = tobereplaced.Substring(varSubStringLength, (indexComma - varSubStringLength));
                    start = int.Parse(startS);
                    // The length runs from after the comma to before ")%", hence the three
                    // characters subtracted: the comma itself plus the two closing ones.
                    sLengthS = tobereplaced.Substring(indexComma + 1, (tobereplaced.Length - indexComma - 3));
                    sLength = int.Parse(sLengthS);
                    substring = message.Substring(start, sLength);
                }
                replaceIn = replaceIn.Replace(tobereplaced, substring);
                return replaceIn;
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, "SubString Message=" + message + ";ReplaceIn=" + replaceIn + "; Error=" + e.Message);
                return replaceIn;
            }
        }

        /// <summary>
        /// Text starting with "%RESX:" is treated as a resource key looked up in the current
        /// localized culture; when the key is missing or empty the key without the prefix is
        /// returned, and other text is returned unchanged.
        /// </summary>
        public static string ReadResource(string localizeIt)
        {
            string s = localizeIt;
            if (
                (localizedResource != null)
                && (!string.IsNullOrEmpty(s))
                && s.StartsWith("%RESX:")
                )
            {
                s = s.Substring("%RESX:".Length);
                if (s.Length > 0)
                {
                    string t = localizedResource.GetString(s, EnvironmentData.GetInstance().Languages.LocalizedCulture);
                    if (!string.IsNullOrEmpty(t))
                        s = t;
                }
            }
            return s;
        }

        public static System.Drawing.Image ReadImageFromResource(string imageName)
        {
            return ReadImageFromResource(imageName, 32);
        }
        /// <summary>
        /// Images are returned as stored; icons are converted to a bitmap, re-created at the
        /// requested square size when their height differs. Anything else, or a name without the
        /// prefix, gives null.
        /// </summary>
        public static System.Drawing.Image ReadImageFromResource(string imageName, int size)
        {
            if (
                (localizedResource != null) &&
                (!string.IsNullOrEmpty(imageName)) &&
                imageName.StartsWith("%RESX:")
                )
            {
                imageName = imageName.Substring("%RESX:".Length);
                if (imageName.Length > 0)
                {
                    Object o = imageResource.GetObject(imageName);
                    if (o is System.Drawing.Image) { return (System.Drawing.Image)o; }
                    System.Drawing.Icon icon = o as System.Drawing.Icon;
                    if (icon != null)
                    {
                        if (icon.Height == size) { return icon.ToBitmap(); }
                        icon = new System.Drawing.Icon(icon, size, size);
                        return icon.ToBitmap();
                    }
                }
            }
            return null;
        }

        public static void ShowMessage(string caption, string message, MessageBoxIcon icon)
        {
            ShowMessage(caption, message, icon, string.Empty);
        }
        /// <summary>
        /// Empty caption and button fall back to the Init caption and "OK"; the message is wrapped
        /// in an exception object and passed to the remoting interface for display, not thrown.
        /// </summary>
        public static void ShowMessage(string caption, string message, MessageBoxIcon icon, string button)
        {
            if (string.IsNullOrEmpty(caption))
            {
                caption = messageBoxCaption;
            }
            if (string.IsNullOrEmpty(button))
            {
                button = "OK";
            }
            GenericException e = new GenericException("ShowMessage", caption, message, icon);
            e.Button = button;
            RemotingInterface.ShowMessage(e);
        }
        public static void ShowMessage(MessageID id, string param)
        {
            RemotingInterface.ShowMessage(new OneParamException("ShowMessage", id, param));
        }

        /// <summary>
        /// Any failure, including an unassigned RemotingInterface, is written to the tracer and
        /// reported as not available.
        /// </summary>
        public static bool IsNetworkAvailable(Tracer myTracer)
        {
            try {
                States st = RemotingInterface.ReadStates();
                return st.NetworkAvailable;
            }
            catch (Exception e)
            {
                myTracer.WriteErrorLine("IsNetworkAvailable: " + e, new object[0]);
            }
            return false;
        }
        /// <summary>
        /// Polls once per second up to seconds times plus one final check, so zero or negative
        /// seconds still check once; unlike IsNetworkAvailable, exceptions from the remote call
        /// propagate.
        /// </summary>
        public static bool WaitUntilNetworkAvailable(Tracer tracer, int seconds)
        {
            for (int i = 0; i < seconds; i++)
            {
                States st = RemotingInterface.ReadStates();
                if (st.NetworkAvailable)
                {
                    return true;
                }
                Thread.Sleep(1000);
            }
            States st1 = RemotingInterface.ReadStates();
            if (st1.NetworkAvailable)
            {
                return true;
            }
            tracer.WriteErrorLine("Timeout: NetworkAvailable", new object[0]);
            return false;
        }

        /// <summary>
        /// Builds a new Regex on each call; Singleline lets '.' match newlines and IsMatch succeeds
        /// on a match anywhere unless the pattern is anchored. An invalid pattern throws
        /// ArgumentException.
        /// </summary>
        public static bool Match(string pattern, string toCheck)
        {
            Regex rx = new Regex(pattern, RegexOptions.Singleline | RegexOptions.CultureInvariant);
            return rx.IsMatch(toCheck);
        }

        /// <summary>
        /// Names the flag bits of tableChar entries; the code uses the same values as literal
        /// masks. Gsm is the union of Def, Tur and Spa.
        /// </summary>
        [Flags]
        enum CSet
        {
            _o_ = 0x00000, // reserved
            Asc = 0x10000, // Ascii
            Def = 0x20000, // GSM charset extension bit 1
            Tur = 0x40000, // GSM charset extension bit 2
            Spa = 0x80000, // GSM charset extension bit 3
            Two = 0x1000000, // 2bytes
            Gsm = 0xe0000, // all GSM charset bits
        }

        /// <summary>
        /// Greek makes CheckGSM run GreekSubst over the text first.
        /// </summary>
        public enum SmsCharSubstitution
        {
            None,
            Greek,
        }

        /// <summary>
        /// Result holder filled by CheckGSM.
        /// </summary>
        public class SmsData
        {
            public void Clear()
            {
                this.MsgLength = this.MsgParts = this.FreeSmsChar = this.PartLength = 0;
                this.UseGSM = this.UseTurkish = this.UseSpanish = this.UseUnicode = this.Substituted = false;
                this.SmsMessage = string.Empty;
            }

            /// <summary>
            /// In GSM modes this counts septets, escapes included; in Unicode mode it counts UTF-16
            /// characters.
            /// </summary>
            public int MsgLength { get; set; }
            public int MsgParts { get; set; }
            /// <summary>
            /// Characters still free in the last part; zero when the last part is exactly full.
            /// </summary>
            public int FreeSmsChar { get; set; }
            /// <summary>
            /// Capacity per part, already reduced by the header when the message is split.
            /// </summary>
            public int PartLength { get; set; }

            public bool UseGSM { get; set; }
            public bool UseTurkish { get; set; }
            public bool UseSpanish { get; set; }
            public bool UseUnicode { get; set; }

            /// <summary>
            /// Set when GreekSubst changed at least one character; cleared again if Unicode was
            /// needed anyway.
            /// </summary>
            internal bool Substituted { get; set; }

            public string SmsMessage { get; set; }
            public string GsmMessage { get; set; }

            /// <summary>
            /// The message texts are left out of the summary.
            /// </summary>
            public override string ToString()
            {
                return "MsgLength=" + MsgLength + ", MsgParts=" + MsgParts + ", FreeSmsChar=" + FreeSmsChar
                    + ", PartLength=" + PartLength + ", UseGSM=" + UseGSM + ", UseTurkish=" + UseTurkish
                    + ", UseSpanish=" + UseSpanish + ", UseUnicode=" + UseUnicode + ", Substituted=" + Substituted;
            }
        }

        // high word: combining or greek char, low word: substitution
        private static uint[] greekCharTable = new uint[] {
            50331680u, 50397216u, 50528382u, 50921504u, 52625454u, 58589243u, 58982432u, 59047968u,
            59113537u, 59179040u, 59244613u, 59310152u, 59375689u, 59506767u, 59637849u, 59704233u,
            59768905u, 59834433u, 59899970u, 60096581u, 60162138u, 60227656u, 60358729u, 60424267u,
            60555341u, 60620878u, 60751951u, 60883024u, 61079636u, 61145177u, 61276248u, 61472841u,
            61538393u, 61603905u, 61669445u, 61734984u, 61800521u, 61866073u, 61931585u, 61997122u,
            62063507u, 62129044u, 62193733u, 62259290u, 62324808u, 62391192u, 62455881u, 62521419u,
            62587803u, 62652493u, 62718030u, 62784414u, 62849103u, 62915488u, 62980176u, 63046563u,
            63112099u, 63176788u, 63242329u, 63308710u, 63373400u, 63439784u, 63505321u, 63569993u,
            63635545u, 63701071u, 63766617u, 63833001u,
        };

        // table of gsm chars and charset options
        private static readonly int[] tableChar = new int[]
        {
            917568, 34472099, 68026404, 101580965, 135135464, 168689897, 202244345, 235798764,
            269353202, 302907591, 336527370, 370016472, 403570936, 437190669, 470679749, 504234213,
            537789332, 571342943, 604898214, 638452627, 672007067, 705561513, 739115936, 772670376,
            806224803, 839779224, 873333662, 906887195, 940441798, 973996262, 1007550687, 1041105097,
            1074724896, 1108279329, 1141833762, 1175388195, 1208942756, 1242497061, 1276051494, 1309605927,
            1343160360, 1376714793, 1410269226, 1443823659, 1477378092, 1510932525, 1544486958, 1578041391,
            1611595824, 1645150257, 1678704690, 1712259123, 1745813556, 1779367989, 1812922422, 1846476855,
            1880031288, 1913585721, 1947140154, 1980694587, 2014249020, 2047803453, 2081357886, 2114912319,
            -2146565983, -2112946111, -2079391678, -2045837245, -2012282812, -1978728379, -1945173946, -1911619513,
            -1878065080, -1844510647, -1810956214, -1777401781, -1743847348, -1710292915, -1676738482, -1643184049,
            -1609629616, -1576075183, -1542520750, -1508966317, -1475411884, -1441857451, -1408303018, -1374748585,
            -1341194152, -1307639719, -1274085286, -1240596284, -1207041834, -1173487407, -1139932964, -1106378585,
            -1072824129, -1039204255, -1005649822, -972095389, -938540956, -904986523, -871432090, -837877657,
            -804323224, -770768791, -737214358, -703659925, -670105492, -636551059, -602996626, -569442193,
            -535887760, -502333327, -468778894, -435224461, -401670028, -368115595, -334561162, -301006729,
            -267452296, -233897863, -200343430, -166854428, -133299978, -99745551, -66191108, -32636704,
            353239052, 688783454, 1359872123, 1393426557, 1594753116, 2030960731, 2064515198, 2098069597,
            -2129788804, -888266580, -1492909730, -419167905, -1828454096, -754712271, -1895562978, -821821153,
            -956038937,
        };
    }
}
