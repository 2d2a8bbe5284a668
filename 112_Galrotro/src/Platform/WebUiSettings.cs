/*
 * Holds six strings of web UI settings and gives them value equality. Two instances are equal when
 * every string matches ordinally, and a null only matches a null. The hash mixes the same six
 * strings, so equal instances hash alike. The setters are internal, so same-assembly code can
 * change values after construction, which also changes the hash.
 */
using System;
using Galrotro.Data;

namespace Galrotro.Platform
{
    [Serializable]
    public sealed class WebUiSettings : IWebUiSettings
    {
        public WebUiSettings(string home, string sms, string account, string settings, string help, string locked)
        {
            Home = home;
            Sms = sms;
            Account = account;
            Settings = settings;
            Help = help;
            Locked = locked;
        }

        public string Home { get; internal set; }

        public string Sms { get; internal set; }

        public string Account { get; internal set; }

        public string Settings { get; internal set; }

        public string Help { get; internal set; }

        public string Locked { get; internal set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            var other = obj as WebUiSettings;
            return other != null && Equals(other);
        }

        /// <summary>
        /// Folds each string's hash in by multiplying by 397 and XORing; a null string adds 0, and
        /// unchecked lets the multiply wrap on overflow.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var result = (Home != null ? Home.GetHashCode() : 0);
                result = (result * 397) ^ (Sms != null ? Sms.GetHashCode() : 0);
                result = (result * 397) ^ (Account != null ? Account.GetHashCode() : 0);
                result = (result * 397) ^ (Settings != null ? Settings.GetHashCode() : 0);
                result = (result * 397) ^ (Help != null ? Help.GetHashCode() : 0);
                result = (result * 397) ^ (Locked != null ? Locked.GetHashCode() : 0);
                return result;
            }
        }

        /// <summary>
        /// Reached only after the public Equals has ruled out null, so other is never null here.
        /// </summary>
        private bool Equals(WebUiSettings other)
        {
            return string.Equals(Home, other.Home) && string.Equals(Sms, other.Sms) &&
                   string.Equals(Account, other.Account) && string.Equals(Settings, other.Settings) &&
                   string.Equals(Help, other.Help) && string.Equals(Locked, other.Locked);
        }
    }
}
