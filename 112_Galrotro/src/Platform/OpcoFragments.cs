/*
 * Collects a directory's fragment files that match "Opco-*.xml" as pairs of path and last-write
 * time, and reduces the collection to one hash. LookForOpcoFragment appends the matching files.
 * ComputeHash must be called afterwards, because Add does not update Hash. The hash combines each
 * fragment's path and timestamp, in list order, with the current localized culture name. Touching,
 * adding or removing a file, or switching language, therefore changes it.
 */
namespace Galrotro.Platform {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using Data;
    using Galrotro.LogEngine;

    /// <summary>
    /// Defines a single OPCO fragment file.
    /// It has PathName plus Timestamp.
    /// </summary>
    public sealed class OpcoFragment {
        public OpcoFragment(string pathName, DateTime modified) {
            PathName = pathName;
            Modified = modified;
            LogInfo  = string.Empty;
        }

        public string PathName { get; set; }
        public DateTime Modified { get; set; }
        public string LogInfo { get; set; }

        /// <summary>
        /// Pads the path to 80 characters so the timestamps line up in multi-line logs; LogInfo,
        /// when set, follows on its own line.
        /// </summary>
        public override string ToString() {
            if (string.IsNullOrEmpty(LogInfo)) {
                return PathName.PadRight(80) + " " + Modified.ToString("yy-MM-dd HH:mm:ss:fff");
            }
            return PathName.PadRight(80) + " " + Modified.ToString("yy-MM-dd HH:mm:ss:fff") + Environment.NewLine
                    + ">>> " + LogInfo;
        }

        /// <summary>
        /// Millisecond timestamp without separators, so any rewrite of the file changes this
        /// fragment's part of the hash.
        /// </summary>
        public string ToHash() {
            return PathName + Modified.ToString("yyMMddHHmmssfff");
        }
    }

    /// <summary>
    /// To collect several things at once.
    /// Contains at least APNs plus OpcoButtons plus OpcoPlugins
    /// </summary>
    public sealed class OpcoFragments {
        /// <summary>
        /// Search pattern for DirectoryInfo.GetFiles; the India branch also derives the prefix
        /// "opco-" from it.
        /// </summary>
        public const string PATTERN = "Opco-*.xml";
        public const string APNs = "APNs";
        public const string OpcoButtons = "OpcoButtons";
        public const string OpcoPlugins = "OpcoPlugins";
        public const string SpecialSMS = "SpecialSMS";
        public const string SpecialUssd = "SpecialUssd";
        public const string SpecialUpdates = "SpecialUpdates";
        public const string PrefWlans = "PrefWlans";
        public const string DialUpConnections = "DialUpConnections";

        public OpcoFragments() {
            Fragments = new List<OpcoFragment>();
        }

        public override string ToString() {
            StringBuilder sb = new StringBuilder(3000);
            sb.Append("OpcoFragments Hash=").AppendLine(Hash);
            foreach (OpcoFragment frag in Fragments) {
                sb.AppendLine(frag.ToString());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Each call appends to Fragments without removing duplicates, so scanning the same
        /// directory twice lists its files twice. Both branches skip the exclude path, compared
        /// ignoring case, and empty files.
        /// </summary>
        public void LookForOpcoFragment(DirectoryInfo dirInfo, string exclude) {
            FileInfo[] fis = dirInfo.GetFiles(PATTERN);

            // In 'India', skip fragments for which a file without the 'opco-' prefix exists.
            if (dirInfo.Name == "India") {
                // Takes the lowercased pattern up to and including the first dash, giving "opco-".
                string prefix = PATTERN.ToLowerInvariant().Substring(0, PATTERN.ToLowerInvariant().IndexOf('-') + 1);
                foreach (FileInfo d in fis) {
                    string pn = d.FullName;
                    // Example: "...\India\Opco-APNs.xml" is skipped when "...\india\apns.xml"
                    // exists.
                    if (!File.Exists(pn.ToLowerInvariant().Replace(prefix, string.Empty)) && !pn.Equals(exclude, StringComparison.OrdinalIgnoreCase) && !Tools.IsEmptyFile(pn)) {
                        Add(pn, d.LastWriteTime);
                    }
                }
                return;
            }

            foreach (FileInfo d in fis) {
                string pn = d.FullName;
                if (!pn.Equals(exclude, StringComparison.OrdinalIgnoreCase) && !Tools.IsEmptyFile(pn)) {
                    Add(pn, d.LastWriteTime);
                }
            }
        }

        /// <summary>
        /// Lets foreach run over OpcoFragments directly, in insertion order.
        /// </summary>
        public IEnumerator<OpcoFragment> GetEnumerator() {
            foreach (OpcoFragment frag in Fragments) {
                yield return frag;
            }
        }

        public OpcoFragment Add(string pathName, DateTime modified) {
            OpcoFragment f = new OpcoFragment(pathName, modified);
            Fragments.Add(f);
            return f;
        }

        public void ComputeHash() {
            StringBuilder sb = new StringBuilder(400);
            foreach  (OpcoFragment frag in Fragments) {  // PathName + timestamp
                sb.Append(frag.ToHash());
            }
            // The culture name is appended, so the hash differs per UI language even with
            // identical files.
            sb.Append(EnvironmentData.GetInstance().Languages.LocalizedCulture.Name);
            {
                string s = sb.ToString();
                Hash = Tools.GetFipsHash(s);
            }
        }

        /// <summary>
        /// Null until ComputeHash runs; before that, ToString shows an empty hash.
        /// </summary>
        public string Hash { get; private set; }
        public List<OpcoFragment> Fragments { get; private set; }
    }
}
