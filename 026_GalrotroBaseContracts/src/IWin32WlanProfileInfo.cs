/*
 * One profile from CliWlanGetProfileList: its name and whether it is a group policy profile or a
 * user profile.
 */
namespace Galrotro.Base.Contracts
{
    public interface IWin32WlanProfileInfo
    {
        string ProfileName { get; }
        bool IsGroupPolicyProfile { get; }
        bool IsUserProfile { get; }
    }
}
