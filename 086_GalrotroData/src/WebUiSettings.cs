/*
 * Groups six page strings (home, SMS, account, settings, help, locked) into a value object whose
 * equality compares all six with ordinal string equality. Setters are internal, so outside this
 * assembly the values stay fixed after construction.
 */
using System;
using Galrotro.Base.Contracts;

namespace Galrotro.Data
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
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			var other = obj as WebUiSettings;
			// Only an exact WebUiSettings can match; another IWebUiSettings implementation is
			// always unequal.
			return other != null && Equals(other);
		}

		public override int GetHashCode()
		{
		    // Combines the six hashes in property order, multiplying by 397 and XORing, with a
		    // null property counted as 0. This keeps the hash consistent with Equals, but changing
		    // a property changes the hash.
		    int hashCode = Home != null ? Home.GetHashCode() : 0;
		    hashCode = (hashCode * 397) ^ (Sms != null ? Sms.GetHashCode() : 0);
		    hashCode = (hashCode * 397) ^ (Account != null ? Account.GetHashCode() : 0);
		    hashCode = (hashCode * 397) ^ (Settings != null ? Settings.GetHashCode() : 0);
		    hashCode = (hashCode * 397) ^ (Help != null ? Help.GetHashCode() : 0);
		    hashCode = (hashCode * 397) ^ (Locked != null ? Locked.GetHashCode() : 0);
			return hashCode;
		}

		private bool Equals(WebUiSettings other)
		{
			return string.Equals(Home, other.Home) && string.Equals(Sms, other.Sms) && string.Equals(Account, other.Account) && string.Equals(Settings, other.Settings) && string.Equals(Help, other.Help) && string.Equals(Locked, other.Locked);
		}
	}
}
