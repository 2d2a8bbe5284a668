namespace Galrotro.Core.Internals.WlanManager
{
	/// <summary>
	/// Key and pass phrase lengths of the WLAN security types: a WEP key of 40 or 104 bits is 5 or
	/// 13 ASCII characters or 10 or 26 hexadecimal digits; a WPA pass phrase is 8 to 63 ASCII
	/// characters, or 64 hexadecimal digits as the raw key.
	/// </summary>
	internal static class L2WlanManagerUtil
	{
		internal const int AsciiNetworkKey40BitSize = 5;
		internal const int AsciiNetworkKey104BitSize = 13;
		internal const int HexNetworkKey40BitSize = 10;
		internal const int HexNetworkKey104BitSize = WlanSystemProfile.MaximumLength26HexadecimalCharacters;
		internal const int MaximumLengthFor63AsciiCharacterPassword = WlanSystemProfile.MaximumLength63AsciiCharacters;
		internal const int MaximumLengthFor64HexadecimalCharacterPassword = WlanSystemProfile.MaximumLength64HexadecimalCharacters;
	}
}
