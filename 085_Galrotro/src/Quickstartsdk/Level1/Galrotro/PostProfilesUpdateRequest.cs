/*
 * Input for PostProfilesUpdate: Id is escaped and sent as the id of the profile to mark as
 * current.
 */
namespace Quickstartsdk.Level1.Galrotro
{
    internal class PostProfilesUpdateRequest
    {
        internal string Id { get; set; }
    }
}
