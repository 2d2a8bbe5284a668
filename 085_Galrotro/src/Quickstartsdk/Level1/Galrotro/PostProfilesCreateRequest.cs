/*
 * Input for PostProfilesCreate: each value is XML-escaped and placed in the matching element of
 * the Create profile.
 */
namespace Quickstartsdk.Level1.Galrotro
{
    internal class PostProfilesCreateRequest
    {
        internal string Name { get; set; }
        internal string Apn { get; set; }
        internal string Username { get; set; }
        internal string Password { get; set; }
        internal string Authentication { get; set; }
        internal string PrimaryDns { get; set; }
        internal string SecondaryDns { get; set; }
        internal string PrimaryWins { get; set; }
    }
}
